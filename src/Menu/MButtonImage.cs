/*
 * Represents one graphic block of a menu button, the b1 or b2 child, as eight MButtonPart pieces
 * found under the same transform by fixed child names. init returns 0 or 1 so MButton.init can add
 * it to its count of missing transforms. showDown copies tint from the matching block of a shared
 * down-look button, showUp restores it, reskin copies colors and sprites from a template block,
 * and setAlpha fades every piece.
 */
using UnityEngine;
using System;

namespace TCar.Menu {

// ~ ~ ~

[ Serializable ]
public class MButtonImage { // Button Dual
	
/// <summary>
/// MButton.init passes 1 for b1 and 2 for b2, so 0 means init never ran.
/// </summary>
public int bid;
/// <summary>
/// ico is 0 for b1 and 1 for b2; each part uses it to decide whether sprites and blend tint are
/// copied.
/// </summary>
public int ico;

// ~ ~ ~

[ NonSerialized ]
public Transform tm;

[ NonSerialized ]
public MButtonKind kind;

// ~ ~ ~

// The fragments of the button
[ NonSerialized ] public MButtonPart
		text = new MButtonPart(),
		icon = new MButtonPart(),
		p1 = new MButtonPart(),
		p2 = new MButtonPart(),
		p3 = new MButtonPart(),
		p7 = new MButtonPart(),
		p8 = new MButtonPart(),
		p9 = new MButtonPart();

// ~ ~ ~

public MButtonImage() {}

public int init (Transform tm, MButtonKind kind, int bid, int ico) {
	this.bid = bid;
	this.ico = ico;
	
	this.kind = kind;
	this.tm = tm;
	
	// With no transform the parts stay uninitialized and the 1 returned is counted as an error by
	// the caller.
	if (tm != null) {
	  	text.init (tm, "text", ico);
	   	icon.init (tm, "icon", ico);
	   	
	   	p1.init (tm, "p1", ico);
	   	p2.init (tm, "p2", ico);
	   	p3.init (tm, "p3", ico);
	   	
	   	p7.init (tm, "p7", ico);
	   	p8.init (tm, "p8", ico);
	   	p9.init (tm, "p9", ico);
		
		return 0;
		}
	else return 1;
   	}

// ~ ~ ~ Look

// set down logic and down color
public void showDown (MButtonImage bi) {
	// A null down-look block, as when no down button matches the kind, leaves the tint unchanged.
	if (bi != null) {
		text.setDown (bi.text);
		icon.setDown (bi.icon);
		p1.setDown (bi.p1);
		p2.setDown (bi.p2);
		p3.setDown (bi.p3);
		p7.setDown (bi.p7);
		p8.setDown (bi.p8);
		p9.setDown (bi.p9);
		}
	}

// set up logic and up color (nothing to do, really)
public void showUp () {
	// Skips blocks whose init never ran, which keep bid at its default 0.
	if (bid != 0) {
		text.setUp();
		icon.setUp();
		p1.setUp();
		p2.setUp();
		p3.setUp();
		p7.setUp();
		p8.setUp();
		p9.setUp();
		}
	}

// Transfer images and colors from another button
public void reskin (MButtonImage bi) {
	text.load (bi.text);
	icon.load (bi.icon);
	p1.load (bi.p1);
	p2.load (bi.p2);
	p3.load (bi.p3);
	p7.load (bi.p7);
	p8.load (bi.p8);
	p9.load (bi.p9);
	}

// set alpha visibility to button
public void setAlpha (float a) {
	text.setAlpha (a);
	icon.setAlpha (a);
	p1.setAlpha (a);
	p2.setAlpha (a);
	p3.setAlpha (a);
	p7.setAlpha (a);
	p8.setAlpha (a);
	p9.setAlpha (a);
	}
}
}
