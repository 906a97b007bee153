/*
 * Drives the body text of a panel whose layout is picked by flags on the parent's mask. The
 * constructor copies the mask, sets size limits, then loads only the child objects that layout
 * has. addLine or addLines fill the line liners in order and advance lineCount. setTyping,
 * moveTyping and isTyping run each liner's reveal tween, and showTexts writes the revealed text.
 * setSize followed by adaptLines stacks the lines and places captions from the clamped height.
 * Every method checks the same flags, so it touches only arrays loaded for that layout.
 */
using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelBody
{
	/// <summary>
	/// Number of leading entries of lines that hold content; lines at or past this index are
	/// skipped by typing and hidden by activateLines.
	/// </summary>
	public int lineCount;
	
    public PanelLiner[] caps;
    public PanelLiner[] lines;
    public PanelSprite[] items;
    /// <summary>
    /// Limits applied by setSize; width and height hold the clamped values that adaptLines reads.
    /// </summary>
    public float width, wmin, wmax, height, hmin, hmax;

    public GameObject linesGo;
    public GameObject capsGo;
    public GameObject bodyGo;

    public PanelSymbol[] stars;
    public PanelLiner[] name;
    public PanelLiner[] nums;
    public PanelLiner[] ranges;
    public PanelLiner[] loads;
    public PanelLiner[] health;
    public PanelLiner[] abouts;

	// PANEL DEPENDENT FLAGS:
	// pmask IS PASSED FROM PARENT:
	private PanelMask pmask;

    public PanelBody( GuiPanel gp, Transform root )
    {
    	// The mask must be copied before loading, since iniLoadObjects reads it to decide which
    	// children exist.
    	iniPrepare( gp );
    	iniLoadObjects( root );
	}

	// COMMON LOADER:
	private void iniPrepare( GuiPanel gp )
	{
		pmask = gp.pmask;
		// With these limits, setSize keeps width within 0.7 to 12 and height within 0 to 7.
		wmin = 0.7f;
		hmin = 0f;
		wmax = 12.0f;
		hmax = 7.0f;
		clearLines();
	}

	private void iniLoadObjects( Transform root )
	{
		// LOADERS ARE INSIDE THESE IFS TO PREVENT USING NONEXISTENT OBJECTS
		if(pmask.isInfo)
		{
			bodyGo  = ObjectLoader.loadGameObject(  root, "Body" );
			lines   = ObjectLoader.loadLiners(  ObjectLoader.loadGameObjects( bodyGo.transform, "Lines" ) );
		}

		if(pmask.isAbout)
		{
			// The about and protect/maintain layouts each read every child of BodyLines as a line;
			// when more than one of these flags is set, the later branch replaces what the earlier
			// one loaded.
			linesGo = ObjectLoader.loadGameObject(  root, "BodyLines" );
			lines   = ObjectLoader.loadLiners(  ObjectLoader.loadGameObjects( linesGo.transform ) );
		}
		if(pmask.isProtectMaintain)
		{
			linesGo = ObjectLoader.loadGameObject(  root, "BodyLines" );
			lines   = ObjectLoader.loadLiners(  ObjectLoader.loadGameObjects( linesGo.transform ) );
	        capsGo  = ObjectLoader.loadGameObject(  root, "BodyCaps" );
			caps    = ObjectLoader.loadLiners(  ObjectLoader.loadGameObjects( capsGo.transform ) );
	        // The four stars are loaded by fixed path, so Icons/Star0 to Icons/Star3 must all
	        // exist.
	        stars   = new PanelSymbol[4];
	        stars[0] = new PanelSymbol( ObjectLoader.loadGameObject( root, "Icons/Star0" ) );
	        stars[1] = new PanelSymbol( ObjectLoader.loadGameObject( root, "Icons/Star1" ) );
	        stars[2] = new PanelSymbol( ObjectLoader.loadGameObject( root, "Icons/Star2" ) );
	        stars[3] = new PanelSymbol( ObjectLoader.loadGameObject( root, "Icons/Star3" ) );
		}

		if(pmask.isStats)  // equal sets component combination count
		{
			bodyGo  = ObjectLoader.loadGameObject( root, "Body" );
			// showTexts and setTyping use name[0] and the first two entries of ranges and loads,
			// so the Body children must supply at least that many.
			name    = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "CarName" ) );
			loads   = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "CarLoad" ) );
			ranges  = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "CarRange" ) );
			health  = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "CarCondition" ) );
			abouts  = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "CarAbout" ) );

		}
		if(pmask.isInventoryMissions) // equal sets component combination count
		{
			bodyGo  = ObjectLoader.loadGameObject( root, "Body" );
			// This layout uses name[0] and name[1], and adaptLines places nums[0] to nums[2] (plus
			// nums[3] and nums[4] for inventory), so those counts are required.
			name    = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "ItemName" ) );
			nums    = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "ItemNums" ) );
	        items   = ObjectLoader.loadSprites( ObjectLoader.loadGameObjects( bodyGo.transform, "ItemSprites" ) );
			abouts  = ObjectLoader.loadLiners( ObjectLoader.loadGameObjects( bodyGo.transform, "ItemAbout" ) );
		}
	}

	// CONTENT SETTINGS - INITIALIZE
    public void clearLines()
	{
	    // Only the count resets; earlier texts stay on the liners but are ignored until addLine or
	    // addLines overwrites them.
	    lineCount = 0;
	}

	// TYPING
    public void showTexts( int mode )
	{
		// Mode follows PanelLiner.showText: zero or less clears, 1 shows the revealed fraction, 2
		// or more shows the full text; only lines below lineCount are written.
		if(pmask.isInfo)
			for( int i = 0; i < lineCount; i++ )
				lines[i].showText(mode);

		if(pmask.isAboutProtectMaintain)
			for( int i = 0; i < lineCount; i++ )
				lines[i].showText(mode);

		if(pmask.isStats)
		{
			name[0].showText(mode);
			for( int i = 0; i < 2; i++ )
			{
				ranges[i].showText(mode);
				loads[i].showText(mode);
			}
			for( int i = 0; i < health.Length; i++ )
				health[i].showText(mode);
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].showText(mode);
		}

		if(pmask.isInventoryMissions)
		{
			name[0].showText(mode);
			name[1].showText(mode);
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].showText(mode);
		}
	}

	public void addLine( string text )
	{
		int i = lineCount;

		// A line is added only while capacity remains; once lineCount equals lines.Length, further
		// text is dropped without error.
		if(pmask.isInfo)
		if( i < lines.Length )
		{
		    lines[i].setText(text);
		    lineCount++;
		}

		if(pmask.isAboutProtectMaintain)
		if( i < lines.Length )
		{
		    lines[i].setText(text);
		    lineCount++;
		}
	}

	public void addLines( params string[] text )
	{
		// Fills from the current count onward and stops when either the lines or the input run
		// out. For example, five lines, lineCount 3 and four strings place two strings and leave
		// lineCount at 5. Only the info layout takes lines this way.
		int i = lineCount;
		int t = 0;
		if(pmask.isInfo)
		{
			while( i < lines.Length & t < text.Length )
				lines[i++].setText( text[t++] );
			lineCount = i;
		}
	}
	
	/// <summary>
	/// Restarts each tracked liner's tween at amount, heading for aim; with amount 0, aim 1 and
	/// speed 2, moveTyping reaches 1 after a total dt of 0.5.
	/// </summary>
	public void setTyping( float amount, float aim, float speed, bool on )
	{
		if(pmask.isInfo)
		for( int i = 0; i < lineCount; i++ )
			lines[i].amount.set( amount, aim, speed, on );

		if(pmask.isAboutProtectMaintain)
		for( int i = 0; i < lineCount; i++ )
			lines[i].amount.set( amount, aim, speed, on );

		if(pmask.isStats)
		{
			name[0].amount.set( amount, aim, speed, on );
			for( int i = 0; i < 2; i++ )
			{
				ranges[i].amount.set( amount, aim, speed, on );
				loads[i].amount.set( amount, aim, speed, on );
			}
			for( int i = 0; i < health.Length; i++ )
				health[i].amount.set( amount, aim, speed, on );
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].amount.set( amount, aim, speed, on );
		}

		if(pmask.isInventoryMissions)
		{
			name[0].amount.set( amount, aim, speed, on );
			name[1].amount.set( amount, aim, speed, on );
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].amount.set( amount, aim, speed, on );
		}
	}

	/// <summary>
	/// Each call moves every tracked tween by speed*dt toward its aim without overshooting;
	/// showTexts with mode 1 then reflects the new value.
	/// </summary>
	public void moveTyping( float dt )
	{
		if(pmask.isInfo)
		for( int i = 0; i < lineCount; i++ )
			lines[i].amount.move(dt);

		if(pmask.isAboutProtectMaintain)
		for( int i = 0; i < lineCount; i++ )
			lines[i].amount.move(dt);

		if(pmask.isStats)
		{
			name[0].amount.move(dt);
			for( int i = 0; i < 2; i++ )
			{
				ranges[i].amount.move(dt);
				loads[i].amount.move(dt);
			}
			for( int i = 0; i < health.Length; i++ )
				health[i].amount.move(dt);
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].amount.move(dt);
		}

		if(pmask.isInventoryMissions)
		{
			name[0].amount.move(dt);
			name[1].amount.move(dt);
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].amount.move(dt);
		}
	}

	/// <summary>
	/// Starts true and ANDs in each tween's reached result, so the return is true while at least
	/// one tracked liner has not reached its aim, and false when nothing is tracked.
	/// </summary>
	public bool isTyping()
	{   // ASSIGN TO TRUE
		bool t = true;

		if(pmask.isInfo)
		for( int i = 0; i < lineCount; i++ )
			t &= lines[i].amount.reached();

		if(pmask.isAboutProtectMaintain)
		for( int i = 0; i < lineCount; i++ )
			t &= lines[i].amount.reached();

		if(pmask.isStats)
		{
			t &= name[0].amount.reached();
			for( int i = 0; i < 2; i++ )
				t &= ranges[i].amount.reached() & loads[i].amount.reached();
			for( int i = 0; i < health.Length; i++ )
				t &= health[i].amount.reached();
			for( int i = 0; i < abouts.Length; i++ )
				t &= abouts[i].amount.reached();
		}

		if(pmask.isInventoryMissions)
		{
			t &= name[0].amount.reached();
			t &= name[1].amount.reached();
			for( int i = 0; i < abouts.Length; i++ )
				t &= abouts[i].amount.reached();
		}
		// ASSIGN TO FALSE 
		return !t;
	}

	// COSMETICS
	public void setAlphas( float a )
	{
		if(pmask.isInfo)
		for( int i = 0; i < lineCount; i++ )
			lines[i].setAlpha(a);

		if(pmask.isAboutProtectMaintain)
		{
			for( int i = 0; i < lineCount; i++ )
				lines[i].setAlpha(a);
			
			// Caps and stars are loaded only for the protect/maintain layout, hence this inner
			// check.
			if(pmask.isProtectMaintain)
			{
				for( int i = 0; i < caps.Length; i++ )
					caps[i].setAlpha(a);
				for( int i = 0; i < stars.Length; i++ )
					stars[i].setAlpha(a);
			}
		}

		if(pmask.isStats)
		{
			name[0].setAlpha(a);
			for( int i = 0; i < 2; i++ )
			{
				ranges[i].setAlpha(a);
				loads[i].setAlpha(a);
			}
			for( int i = 0; i < health.Length; i++ )
				health[i].setAlpha(a);
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].setAlpha(a);
		}

		if(pmask.isInventoryMissions)
		{
			name[0].setAlpha(a);
			name[1].setAlpha(a);
			// Fading is the only step here that also covers nums and the item sprites.
			for( int i = 0; i < nums.Length; i++ )
				nums[i].setAlpha(a);
			for( int i = 0; i < items.Length; i++ )
				items[i].setAlpha(a);
			for( int i = 0; i < abouts.Length; i++ )
				abouts[i].setAlpha(a);
		}
	}

	/// <summary>
	/// Example: setSize(15, -1) stores width 12 and height 0. Call it before adaptLines, which
	/// places captions and names from height.
	/// </summary>
	public void setSize( float w, float h )
	{
		width = Mathf.Clamp( w, wmin, wmax );
		height = Mathf.Clamp( h, hmin, hmax );
	}

	public void showCaption( int mode )
	{
		if(pmask.isProtectMaintain)
			for( int i = 0; i < caps.Length; i++ )
				caps[i].showText(mode);
	}

	// ADAPTATIONS
	public void activateLines()
	{
		// Enables exactly the first lineCount line objects and disables the rest, so stale text
		// beyond the count stays hidden.
		if(pmask.isInfo)
		for( int i = 0; i < lines.Length; i++ )
			lines[i].go.SetActive( i < lineCount );

		if(pmask.isAboutProtectMaintain)
		for( int i = 0; i < lines.Length; i++ )
			lines[i].go.SetActive( i < lineCount );
	}

	public void adaptLines()
	{
		float step = 0, posy = 0, px = 0, py = 0;

		// SPESIFIC verbal message:
		
		if(pmask.isInfo)
		{
			// posy starts at half the stack height minus 0.2 and steps down. For 3 lines, posy =
			// 1.2 - 0.2 = 1.0, giving y = 1.0, 0.2 and -0.6.
			step = 0.8f;
			posy = (lineCount * step) * 0.5f - 0.2f;
			for( int i = 0; i < lineCount; i++ )
			{
			    lines[i].setPos( 0, posy );
			    posy -= step;
			}
		}

		if(pmask.isAboutProtectMaintain)
		{
			// When several of these flags are set, the step and posy of the later block win;
			// captions are placed by each block that applies.
			if(pmask.isAbout)
			{
				step = 0.8f;
				posy = (lineCount * step) * 0.5f - 0.8f;
			}
			if(pmask.isProtect)
			{
				step = 0.7f;
				posy = (lineCount * step) * 0.5f - 0.4f;
				// Captions sit 0.75 below the top edge; with height 5 that is y = 1.75.
				py = height * 0.5f - 0.75f;
				caps[0].setPos( -0.9f, py );
				caps[1].setPos(  0.1f, py );
			}
			if(pmask.isMaintain)
			{
				step = 0.7f;
				posy = (lineCount * step) * 0.5f - 0.6f;
				py = height * 0.5f - 0.75f;
				caps[0].setPos( -1.2f, py );
				caps[1].setPos( -0.1f, py );
				caps[2].setPos(  1.8f, py );
			}

			for( int i = 0; i < lineCount; i++ )
			{
			    lines[i].setPos( 0, posy );
			    posy -= step;
			}
		}

		if(pmask.isStats) // equal sets component combination count
		{
			py = height * 0.5f - 0.7f;
			name[0].setPos(  0, py );
		}
		if(pmask.isInventoryMissions) // equal sets component combination count
		{
			px = -4.0f;
			py = height * 0.5f - 0.7f;
			name[0].setPos(  0, py );

			name[1].setPos(  0, py );

			// The three nums entries are placed with small offsets around x = -4.
			nums[0].setPos(   px-0.15f, py+0.03f );
			nums[1].setPos(  px, py );
			nums[2].setPos(  px+0.12f, py-0.05f );

			if(pmask.isInventory)
			{
				// The inventory layout places nums[3] and nums[4] at the same point on the right
				// side.
				px = 3.9f;
				nums[3].setPos(     px, py );
				nums[4].setPos(     px, py );
			}
		}
	}
}



}
