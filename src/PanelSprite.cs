/*
 * Wraps a sprite renderer plus the renderers of its direct children, which serve as shadow copies.
 * setAlpha scales the colour captured at construction, setAlphaAbs sets alpha outright, and
 * setColorAlpha replaces that captured base.
 */
using UnityEngine;
using TCar;

namespace TCar
{
public class PanelSprite
{
    public GameObject go;
    private SpriteRenderer sren;
    private SpriteRenderer[] shren;
    private Color color;

    public PanelSprite( GameObject gob )
    {
        go = gob;
        sren = go.GetComponent<SpriteRenderer>();
        color = sren.color;
        loadShadows( go.transform );
    }
    
    private void loadShadows( Transform t )
    {   // NOTE: IN GENERAL ARRAYS THERE'S NO 'childCount' NORMALIZING
        // The array is sized to the child count at load time, so children added later are not
        // covered.
        shren = new SpriteRenderer[t.childCount];
        for( int i = 0; i < t.childCount; i++ )
            shren[i] = go.transform.GetChild(i).GetComponent<SpriteRenderer>();
    }
    
    public void setPos( float px, float py )
    {
        go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
    }
	
    public void setPosX( float px )
    {
        go.transform.localPosition = new Vector3(px, go.transform.localPosition.y, go.transform.localPosition.z);
    }
	
    public void setScale( float sx, float sy )
    {
        go.transform.localScale = new Vector3(sx, sy, go.transform.localScale.z);
    }

    public void setAlpha( float a )
    {
        Color c = sren.color;
        sren.color = new Color( c.r, c.g, c.b, color.a * a );
    }
    
    public void setAlphaAbs( float a )
    {
        Color c = sren.color;
        sren.color = new Color( c.r, c.g, c.b, a );
    }

    public void setColorAlpha( float a )
    {
    	// COPYING [PNG] ORIGIN COLOR
        color.a = a;
        // Later setAlpha calls scale from this new alpha, since it replaces the stored base
        // colour.
        sren.color = color;
    }

    public void setRotation( float angle )
    {
        go.transform.localEulerAngles = new Vector3( 0, 0, angle );
    }

    public void setSprite( Sprite s, bool focus )
    {
        // Every shadow child gets the same sprite and is shown only when focus is true.
        sren.sprite = s;
        foreach( SpriteRenderer ren in shren )
        {
            ren.sprite = s;
            ren.enabled = focus;
        }
    }

    public void setColors( Color csprite, Color cshadow )
    {
        sren.color = csprite;
        foreach( SpriteRenderer ren in shren )
            ren.color = cshadow;
    }
}


}
