/*
 * Represents one text line drawn twice: a shadow TextMesh on the "shadow" child and a base
 * TextMesh on the object itself. setText stores the full text, and the amount tween sets how much
 * of it showText reveals. setAlpha and the colour setters keep both meshes in step with the stored
 * base colours.
 */
using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelLiner
{
    public int id;
    public bool alive;
    public GameObject go;
    public string textFull, textShown;
    public TextMesh tmesh0, tmesh1;
    public Color color0, color1;

    public PanelTween amount = new PanelTween();

    /// <summary>
    /// The tween starts at 0 with speed 0 and turned off, so nothing is revealed until a caller
    /// sets it.
    /// </summary>
    public PanelLiner( GameObject gob, int idx )
    {
        id = idx;
        alive = false;
        go = gob;
        textFull = string.Empty;
        textShown = string.Empty;
        tmesh1 = go.GetComponent<TextMesh>();
        tmesh0 = go.transform.Find("shadow").gameObject.GetComponent<TextMesh>();
        color1 = tmesh1.color;
        color0 = tmesh0.color;
        amount.set( 0, 0, 0, false );
    }
    
    public void setText( string text )
    {
        textFull = text;
    }

   	public void setColor(int i)
   	{
   		// Indexes outside 0 to 4 leave the stored colours unchanged but still reapply them to both
   		// meshes.
   		if(i==0)
   		{
   			color0 = new Color32(131, 0, 255, 255); // SHADOW
        	color1 = new Color32(255, 255, 255, 192); // BASE
   		}
   		else if(i==1)
   		{
   			color0 = new Color32(0, 116, 255, 255); // SHADOW
        	color1 = new Color32(255, 255, 255, 192); // BASE
   		}
   		else if(i==2)
   		{
   			color0 = new Color32(0, 116, 255, 255); // SHADOW
        	color1 = new Color32(255, 255, 255, 212); // BASE
   		}
   		else if(i==3)
		{
			color0 = new Color32(255, 135, 0, 255); // SHADOW
        	color1 = new Color32(255, 255, 255, 220); // BASE
		}
   		else if(i==4)
		{
			color0 = new Color32(255, 170, 0, 255); // SHADOW
        	color1 = new Color32(255, 255, 255, 255); // BASE
		}

        tmesh0.color = color0;
        tmesh1.color = color1;
	}

	public void setColors( Color c0, Color c1 )
	{
		color0 = c0;
		tmesh0.color = c0;
        color1 = c1;
        tmesh1.color = c1;
	}

    // TYPING
    public void showText(int mode)
	{
		if( mode <= 0 ) // 0, -1 CLEAR
		{
			tmesh0.text = string.Empty;
			tmesh1.text = string.Empty;
		}
		if( mode == 1 ) // PARTIAL
		{
			// The tween value is read as the fraction of text to reveal; 10 characters at 0.35
			// give 3.
			int len = (int)(textFull.Length * amount.value);
		    textShown = textFull.Substring( 0, len );
			tmesh0.text = textShown;
			tmesh1.text = textShown;
		}
		if( mode >= 2 ) // FULL
		{
			tmesh0.text = textFull;
			tmesh1.text = textFull;
		}
	}

    // COSMETICS
    public void setPos( float px, float py )
    {
        go.transform.localPosition = new Vector3(px, py, go.transform.localPosition.z);
    }

    public void setAlpha( float a )
    {
        Color c = tmesh0.color;
        tmesh0.color = new Color( c.r, c.g, c.b, color0.a * a );
        Color c_ = tmesh1.color;
        tmesh1.color = new Color( c_.r, c_.g, c_.b, color1.a * a );
    }

    // EXECUTION
	public void updateWidth( int textSelect, ref float width )
	{
		// Width is measured on the shadow mesh. textSelect 1 or less measures the full text and 2
		// or more the last revealed text; afterwards the shadow is reset to match the base mesh's
		// current text.
		if( textSelect <= 1 )
            tmesh0.text = textFull;
        if( textSelect >= 2 )
            tmesh0.text = textShown;
		width = Mathf.Max( width, tmesh0.GetComponent<Renderer>().bounds.size.x );
		tmesh0.text = tmesh1.text;
	}
}


}
