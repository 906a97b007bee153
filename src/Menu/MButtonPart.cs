/*
 * Groups the main, shade and blend fragments found under one named child, so tint, reskin and
 * alpha changes reach all three together.
 */
using UnityEngine;

namespace TCar.Menu {

// ~ ~ ~

public class MButtonPart { // Button Image
   	
// ~ ~ ~

public static Color alpha = Color.white;

// •
public int ico;
// ~
public MButtonFrag main = new MButtonFrag();
public MButtonFrag shade = new MButtonFrag();
public MButtonFrag blend = new MButtonFrag();

// ~ ~ ~

public MButtonPart() {}

/// <summary>
/// t must be non-null; MButtonImage.init only calls this after checking its transform.
/// </summary>
public void init (Transform t, string name, int ico) {
	this.ico = ico;
	main.init (t.Find (name));
	shade.init (t.Find (name + "/shade"));
	blend.init (t.Find (name + "/blend"));
	}


// tint area
public void setDown (MButtonPart o) {
	main.setColor (o.main);
	shade.setColor (o.shade);
	
	// Blend is cleared first, so only icon parts (ico above 0) show the down look's blend color.
	blend.setColor (Color.clear);
	if (ico > 0) blend.setColor (o.blend);
	}

// restore tint
public void setUp() {
	main.restoreColor();
	shade.restoreColor();
	blend.restoreColor();
	}


// reskin
public void load (MButtonPart o) {
	main.loadColor (o.main);
	if (ico > 0) main.loadSprite (o.main);

	shade.loadColor (o.shade);
	if (ico > 0) shade.loadSprite (o.shade);

	blend.loadColor (o.blend);
	if (ico > 0) blend.loadSprite (o.blend);
	}

// transparency
public void setAlpha (float a) {
	// alpha is a static Color shared by every part; only its a changes, so the tint stays white.
	alpha.a = a;
	main.setAlpha (alpha);
	shade.setAlpha (alpha);
	blend.setAlpha (alpha);
	}
}
}
