/*
 * Groups every child sprite of one frame piece so it can be placed, scaled and faded as a unit;
 * setAlpha passes the same factor to each child sprite.
 */
using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelPatch
{
    public GameObject go;
    public PanelSprite[] sprites;

    public PanelPatch( GameObject gob )
    {
        go = gob;
        sprites = ObjectLoader.loadSprites( ObjectLoader.loadGameObjects( gob.transform ) );
    }

    public void setRect( float px, float py, float sx, float sy )
    {
        go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
        go.transform.localScale = new Vector3(sx, sy, go.transform.localScale.z);
    }

    public void setAlpha( float a )
    {
    	foreach( PanelSprite sprite in sprites )
        	sprite.setAlpha(a);
    }
}

}
