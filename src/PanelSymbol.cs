/*
 * Wraps a symbol sprite with an optional child named "shadow", storing each renderer's starting
 * colour so fades stay relative to it. The position and scale methods write the local transform,
 * and setAlpha fades both renderers together.
 */
using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelSymbol
{
    public GameObject go;
    public SpriteRenderer ren0, ren1;
    public Color color0, color1;
    public bool shadowed;
    
    public PanelSymbol( GameObject gob )
    {
        go = gob;
        ren1 = gob.GetComponent<SpriteRenderer>();
        color1 = ren1.color;
        Transform shadow = go.transform.Find("shadow");
        // ren0 and color0 are set only when the shadow exists, and setAlpha checks this flag
        // before touching them.
        shadowed = (shadow != null);
        if( shadowed )
        {
            ren0 = shadow.gameObject.GetComponent<SpriteRenderer>();
            color0 = ren0.color;
        }
    }

    public void setPos( float px, float py )
    {
        go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
    }

    public void setScale( float sx, float sy )
    {
        go.transform.localScale = new Vector3(sx, sy, go.transform.localScale.z);
    }
    
    public void setRect( float px, float py, float sx, float sy )
    {
        go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
        go.transform.localScale = new Vector3(sx, sy, go.transform.localScale.z);
    }

    public void setAlpha( float a )
    {
        Color c1 = ren1.color;
        // With a stored alpha of 1 and a = 0.25 the result is 0.25, however many times the call
        // repeats.
        ren1.color = new Color( c1.r, c1.g, c1.b, color1.a*a );
        if( shadowed )
        {
            Color c0 = ren0.color;
            ren0.color = new Color( c0.r, c0.g, c0.b, color0.a*a );
        }
    }
}


}
