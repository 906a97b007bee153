using System;

using UnityEngine;

using TCar.Save;

namespace TCar.Menu {
///
// Buttons
///

[ Serializable ]
public class MButton { // Button

// ~ ~ ~

public Transform tm;
public int index;
public MButtonKind kind;

// screen data
public int gid;
public float alpha;
public string text;

// action data
public int sound;

// state infos
public MButtonStates states = new MButtonStates();
public MButtonEvents events = new MButtonEvents();
public MButtonActions actions = new MButtonActions();

// personalized button values
MenuPage page;
MGroup group;
MButton bskin, bdown;

// button image struct
public MButtonImage b1 = new MButtonImage(),
		b2 = new MButtonImage();

// ~ ~ ~

public MButton() {}

// Start preparing the Button struct with the Graph components
// Prepare struct sizes and text / images

public MButton init (MenuPage page, int sound, MButtonKind kind, string path) {
	// simply mark the components "reciver" type
	this.page = page;
	this.kind = kind;

	// default values
	gid = -1;
	alpha = 1f;
	this.sound = sound;
	
	// set default states
	states.clear();
	events.clear();
	actions.clear();
	
	// return if it's a placeholder type (screen or none) button
	if (kind == MButtonKind.None | kind == MButtonKind.Screen) return this;
	else {
		// try to find button path
		Transform tr = MenuCon.o.transform;
		tm = tr.Find (path);
		
		// Work with down button
		bdown = getDownButton();
		
		// Error check
		int errors = tm != null ? 0 : 1;
		
		// Try to assign sub-transform values for type
		if (kind == MButtonKind.Std) {
			errors += b1.init (tr.Find (path+"/b1"), kind, 1, 0);
			}
		if (kind == MButtonKind.Dub1 || kind == MButtonKind.Dub2) {
			errors += b1.init (tr.Find (path+"/b1"), kind, 1, 0);
			errors += b2.init (tr.Find (path+"/b2"), kind, 2, 1);
			}
		
		// button components found?!
		if (errors > 0) Debug.LogError 
				("MenuButton.init() Missing Transforms: " + errors);
		}
	
	return this;
	}

// ~ ~ ~ Dynamics

// Set text and mark components for being updated
public void setText (string tex) {
	// Marks an update only on a real change, so repeated calls cost nothing.
	if (text != tex) {
		text = tex;
		events.newText = true;
		}
	}

// Set fading out and mark components for being updated
public void setAlpha (float alp) {
	// Only Dub kinds apply alpha in applyChanges. For Std the flag stays set.
	alpha = alp;
	events.newAlpha = true;
	}

// Set logical style and mark components for being updated
public void setSkin (MButton but) {
	// Null and unchanged skins are ignored.
	if (but != null) if (bskin != but) {
		bskin = but;
		events.newSkin = true;
		}
	}

// Set GameText, styles and mark components for being updated
public void setSkinText (MButton bskin, string btext) {
	setSkin (bskin);
	setText (btext);
	}

// Set position values for Graphic Transform
public void setPosition (float x, float y) {
	tm.localPosition = new Vector3 (x, y, tm.localPosition.z);
	}

// Group
public void setGroup (MGroup group) {
	this.group = group;
	}
public void setGroupValue (int value) {
	group.setValue (value);
	}

// ~ ~ ~ Actions

// Mark the button for having an action, defined by the direction
public void action (int direction) {
	// A zero direction does nothing. Each press or release bumps page.actions, which lets the page
	// run its action pass.
	if (direction > 0) {
		actions.press = true; // pressed action
		page.actions++; // get page ready for action
		}
	if (direction < 0) {
		actions.release = true; // released action
		page.actions++; // get page ready for action
		}
	}

/// <summary>
/// A press registers only while up, so holding gives one event. releaseAll forces the button up but
/// flags released only for a real release. page.states counts held buttons and any release resets
/// it for the whole page.
/// </summary>
public void autoAction (bool releaseAll) {
	// auto action on press
	if (actions.press && !states.down) { 
		states.down = true;
		events.newDown = true;
		
		events.pressed = true;
		
		page.states++;
		bonSound();
		}
	
	// auto action on release
	if ((actions.release || releaseAll) && states.down) {
		states.down = false;
		events.newDown = true;
		events.released = actions.release ? true : false;
		
		page.states = 0;
		}
	}

public void setStateUp() {
	states.down = false;
	events.newDown = true;
	events.released = false;
	
	page.states = 0;
	}

// ~ ~ ~

void bonSound () {
	if (sound == 1) Sounds.play (Sound.SwMenuPick1);
	if (sound == 2) Sounds.play (Sound.SwLightOff12);
	}

// Apply cumulative changes in events to update the whole button
public void applyChanges() {

	// Standard Button
	if (kind == MButtonKind.Std) {

		// handle change of text in display
		if (events.newText) {
			events.newText = false;
			MButtonFrag btext = b1.text.main,
					bshad = b1.text.shade;
			
			// trigger text of classic
			if (btext.tm != null) btext.tmesh.text = text;
			if (bshad.tm != null) bshad.tmesh.text = text;
			}
		
		// set new "skin" (look commanded by GKC)
		if (events.newSkin) {
			events.newSkin = false;
			
			// transfer values from button
			if (b1.tm != null) b1.reskin (bskin.b1);
			}
		}

	// Double1 and Double2 Button
	if (kind == MButtonKind.Dub1 || kind == MButtonKind.Dub2) {

		// handle change of text in display
		if (events.newText) {
			events.newText = false;
			MButtonFrag btext = b1.text.main,
					bshad = b1.text.shade;
			
			// trigger text of classic
			if (btext.tm != null) btext.tmesh.text = text;
			if (bshad.tm != null) bshad.tmesh.text = text;
			}
		
		// set new "skin" (look commanded by GKC)
		if (events.newSkin) {
			events.newSkin = false;
			
			// transfer values from button
			if (b1.tm != null) b1.reskin (bskin.b1);
			if (b2.tm != null) b2.reskin (bskin.b2);
			}
		
		// set new fading out
		if (events.newAlpha) {
			events.newAlpha = false;
			
			// transfer values from button
			if (b1.tm != null) b1.setAlpha (alpha);
			if (b2.tm != null) b2.setAlpha (alpha);
			}
		}
	
	// set new background look for button related (pressed or non-pressed)
	if (events.newDown) {
		events.newDown = false;

		// Change visual state:
		if (states.down) showStateDown(); 
		if (!states.down) showStateUp();
		}
	}

// Action Query 1
// This will clear the released event so it's unique
public bool released() {
	// Read and clear: a second call before the next release returns false.
	bool tvalue = events.released;
	events.released = false;
	return tvalue;
	}

// Action Query 2
// This will clear the pressed event so it's unique
public bool pressed() {
	bool tvalue = events.pressed;
	events.pressed = false;
	return tvalue;
	}

// ~ ~ ~

// Show or hide icon visual
public void setIconBlend (bool show) {
	if (b2.tm != null) {
		if (b2.icon.blend.tm != null) {
			b2.icon.blend.tm.gameObject.SetActive (show);
			}
		}
	}

// button type down graph
MButton getDownButton() {
	if (kind == MButtonKind.Std) return MenuCon.pages.pZero.bdownStd; // type: std
	if (kind == MButtonKind.Dub1) return MenuCon.pages.pZero.bdownDuo1; // type: dub1
	if (kind == MButtonKind.Dub2) return MenuCon.pages.pZero.bdownDuo2; // type: dub2
	
	return null;
	}

// set down look
void showStateDown() {
	if (kind == MButtonKind.Std) b1.showDown (bdown.b1);
	if (kind == MButtonKind.Dub1 || kind == MButtonKind.Dub2) { 
		b1.showDown (bdown.b1);
		b2.showDown (bdown.b2);
		}
	}

// set normal look
public void showStateUp() {
	if (kind == MButtonKind.Std) b1.showUp();
	if (kind == MButtonKind.Dub1 || kind == MButtonKind.Dub2) { 
		b1.showUp();
		b2.showUp();
		}
	}
} // end class MButton
} // end package
