/*
 * Holds a panel header made of a symbol, one or more title liners and an underline sprite, all
 * found under the root's Head child. Titles are set and revealed per liner, and updateTitleWidth
 * measures them for sizing.
 */
using UnityEngine;
using TCar;

namespace TCar
{
public class PanelHead 
{
    public PanelSymbol symbol;
    public PanelLiner[] titles;
    public PanelSprite uline;

    public PanelHead( Transform root )
    {
    	symbol = new PanelSymbol( ObjectLoader.loadGameObject( root, "Head/Symbol" ) );
		titles = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( root, "Head/Title" ) );
		uline  = new PanelSprite( ObjectLoader.loadGameObject( root, "Head/UnderLine" ) );
    }
    
    // CONTENT SETTINGS - TEXTS/SYMBOLS
    public void setTitle( string text ) // PANEL MUST HAVE AT LEAST 1 TITLE LINE!
    {
    	// With fewer titles than expected the call does nothing rather than failing.
    	if( titles.Length >= 1 )
    		titles[0].setText( text );
    }

    public void setTitle( string text1, string text2 ) // PANEL MUST HAVE AT LEAST 2 TITLE LINES!
    {
    	if( titles.Length >= 1 )
    		titles[0].setText( text1 );

    	if( titles.Length >= 2 )
    		titles[1].setText( text2 );
    }

    // COSMETICS
    public void setAlphas( float a )
    {
	    // The underline sprite is not faded here.
	    symbol.setAlpha(a);
		for( int i = 0; i < titles.Length; i++ )
			titles[i].setAlpha(a);
	}

    // TYPING
    public void showTitleText( int mode )
	{
		for( int i = 0; i < titles.Length; i++ )
			titles[i].showText(mode);
	}
	
	public void updateTitleWidth( int textSelect, ref float width )
	{
		// Each title is measured from zero and the widths are summed, and the caller's width can
		// only grow: titles of 2.0 and 1.5 with width 3.0 give 3.5.
		float width_ = 0;
		float wtotal = 0;
		for( int i = 0; i < titles.Length; i++ )
		{
			width_ = 0;
			titles[i].updateWidth( textSelect, ref width_ );
			wtotal += width_;
		}
		width = Mathf.Max( width, wtotal );
	}
}

}
