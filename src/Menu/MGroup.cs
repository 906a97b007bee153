/*
 * Drives a switch group whose caption TextMesh and shadow show the caption plus the text for the
 * current value. Buttons passed to init are linked back through setGroup, so MButton.setGroupValue
 * reaches setValue here.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TCar.Menu {

//

public class MGroup { // switches and group switches
	
public TextMesh tmesh, tshade;
public int value;
public string caption, text1, text2;

public List<MButton> buttons = new List<MButton>();

//

public MGroup() {}

public void init (string path, string cap, int val, 
		string tex1, string tex2, params MButton [] buts) {
	Transform tr = MenuCon.o.transform;
	
	// get transforms
	Transform tm = tr.Find (path),
		tt = tr.Find (path + "/text"),
		ts = tr.Find (path + "/text/shade");
	
	// Continue?
	bool ok = tm != null && tt != null && ts != null;
	
	// Both text transforms and both TextMesh components must exist; if any is missing, an error is
	// logged and the earlier caption, value and buttons stay.
	if (ok) {
		tmesh = tt.GetComponent<TextMesh>();
		tshade = ts.GetComponent<TextMesh>();
		
		ok &= tmesh != null && tshade != null;
		
		if (ok) {
			// default values
			caption = cap;
			value = val;
			text1 = tex1;
			text2 = tex2;
			updateValue();
			
			// add buttons
			buttons.Clear();
			for (int i=0; i<buts.Length; i++) addButton (buts[i]);
			return;
			}
		}
	
	Debug.LogError ("MenuButton.init() Missing Transforms or Components");
	}

// set value
public void setValue (int val) {
	value = val;
	updateValue();
	}

// update value text
void updateValue() {
	// Value 1 appends text1 and value 2 appends text2; any other value shows the caption alone, so
	// "Sound" with text2 "off" and value 2 displays "Sound off".
	string text = caption;

	if (value == 1) text += " " + text1;
	if (value == 2) text += " " + text2;

	// update display
	tmesh.text = text;
	tshade.text = text;
	}

// add button to button group
void addButton (MButton button) {
	// add button to list
	buttons.Add (button);
	button.setGroup (this);
	}
}
}
