/*
 * Wraps a clickable panel button that is either text with a six-piece frame (type 1) or a single
 * sprite (type 2). The constructor captures the collider, the renderer and its starting colour.
 * setText can re-fit the frame and collider to the text width, and setAlpha fades relative to the
 * starting alpha. Type 1 members are loaded only for type 1, so the frame methods depend on that
 * type.
 */
using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelButton
{
    public GameObject go;
    public CapsuleCollider capsC;
    public SpriteRenderer sren;
    public TextMesh tmesh;
    public Color color;

    public int type; // INDICATES WHETHER ITS TEXT BUTTON (=1) OR SPRITE BUTTON (=2)
    // TYPE 1:
    public PanelPatch pa1, pa2, pa3, pa7, pa8, pa9;

    public PanelButton( GameObject gob, int type )
    {
        go = gob;
        this.type = type;

        if( type == 1 )
        {
	        capsC = go.GetComponent<CapsuleCollider>();
	        // Only P1 to P3 and P7 to P9 are loaded, so the frame is a top row and a bottom row of
	        // three pieces each.
	        tmesh = go.transform.Find("Text").gameObject.GetComponent<TextMesh>();
	        color = tmesh.color;
	        pa1 = new PanelPatch( go.transform.Find("P1").gameObject );
	        pa2 = new PanelPatch( go.transform.Find("P2").gameObject );
	        pa3 = new PanelPatch( go.transform.Find("P3").gameObject );
	        pa7 = new PanelPatch( go.transform.Find("P7").gameObject );
	        pa8 = new PanelPatch( go.transform.Find("P8").gameObject );
	        pa9 = new PanelPatch( go.transform.Find("P9").gameObject );
        }
        if( type == 2 )
        {
	        capsC = go.GetComponent<CapsuleCollider>();
	        sren = ObjectLoader.loadGameObject( gob.transform, "Sprite" ).GetComponent<SpriteRenderer>();
	        color = sren.color;
		}
    }

    public void setRect( float px, float py, float sx, float sy )
    {
        go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
        go.transform.localScale = new Vector3(sx, sy, go.transform.localScale.z);
    }
    
    public void setText( string text, int resize )
    {
        tmesh.text = text;
        // Any positive resize re-fits the frame; zero or -1 leave it as is.
        if( resize > 0 ) // -1: DO NOT RESIZE
            adaptShape();
    }

    public void adaptShape()
    {
        // Example: a text width of 2.0 gives lpx = 1.0 + 0.25 = 1.25 and lpy = 0.25. The corners
        // then sit at x ±1.25, the middle pieces stretch to 2.0, and the collider height becomes
        // 3.0.
        float capwidth = tmesh.GetComponent<Renderer>().bounds.size.x;
        float cross = 0.5f;
        float lsx_cap = capwidth;
        float lpx = lsx_cap * 0.5f + cross*0.5f;
        float lsy = cross;
        float lpy = lsy * 0.5f;
        pa1.setRect( -lpx, lpy, 0.5f, 0.5f );
        pa2.setRect(  0.0f, lpy, lsx_cap, 0.5f );
        pa3.setRect(   lpx, lpy, 0.5f, 0.5f );
        pa7.setRect( -lpx, -lpy, 0.5f, 0.5f );
        pa8.setRect(  0.0f, -lpy, lsx_cap, 0.5f );
        pa9.setRect(   lpx, -lpy, 0.5f, 0.5f );
        capsC.height = capwidth + 1.0f;
    }

	// COSMETICS
    public void setAlpha( float a )
    {
        if( type == 1 )
        {
	        pa1.setAlpha(a);
	        pa2.setAlpha(a);
	        pa3.setAlpha(a);
	        pa7.setAlpha(a);
	        pa8.setAlpha(a);
	        pa9.setAlpha(a);
	        Color c1 = tmesh.color;
	        // Alpha is taken from the colour captured at construction, so repeated calls do not
	        // compound; a base of 0.8 with a = 0.5 gives 0.4.
	        tmesh.color = new Color( c1.r, c1.g, c1.b, color.a*a );
		}

        if( type == 2 )
        {
			sren.color = new Color( sren.color.r, sren.color.g, sren.color.b, color.a*a );
		}
    }
}



}
