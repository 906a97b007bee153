/*
 * Wraps a text label made of a main TextMesh and two shadow copies under path/text, text/shade1
 * and text/shade2. setText writes one string to each piece that has a TextMesh, and setColor picks
 * a fill and shadow color for a label style.
 */
using UnityEngine;

namespace TCar.Menu {
//

public class MLabel { // text labels
	
public Transform tm;

public MLabelPart text = new MLabelPart();

//

public MLabel() {}

public void init (MenuPage page, string path) {
	Transform tr = MenuCon.o.transform;
	
	// get transforms
	this.tm = tr.Find(path);
	
	// Without the transform only an error is logged, and the pieces are never looked up.
	if (this.tm != null) {
		text.init (this.tm, "text", 0);
		}
	else Debug.LogError ("MCaption.init() Missing Transform");
	}

// ~ ~ ~

public void setText (string text) {
	MButtonFrag tmain = this.text.main,
		tsha1 = this.text.shade1,
		tsha2 = this.text.shade2;
	
	// Each piece is checked on its own, so a label missing a shadow still shows its main text.
	if (tmain.tmesh != null) { 
		tmain.tmesh.text = text;
		}
	if (tsha1.tmesh != null) { 
		tsha1.tmesh.text = text;
		}
	if (tsha2.tmesh != null) { 
		tsha2.tmesh.text = text;
		}
	}

public void setColor (MLabColor lc) {
	// Any style other than the three below keeps white fill and black shadow; the listed styles
	// use half-transparent shadows.
	Color col1 = Color.white, col2=Color.black;
	
	if (lc == MLabColor.Normal) {
		col1 = new Color(1f,1f,0.8f);
		col2 = new Color(0f,0f,0f,0.5f);
		}
	
	if (lc == MLabColor.Warning) {
		col1 = new Color(1f,0.8f,0.8f);
		col2 = new Color(0.9f,0f,0f,0.5f);
		}

	if (lc == MLabColor.Alright) {
		col1 = new Color(0.733f,1f,0.666f);
		col2 = new Color(0f,0.5f,0f,0.5f);
		}

	text.main.setColor (col1);
	text.shade1.setColor (col2);
	text.shade2.setColor (col2);
	}
}

// ~ ~ ~

public class MLabelPart {
		public int ico;
		public static Color alpha = Color.white;

		public MButtonFrag main = new MButtonFrag();
		public MButtonFrag shade1 = new MButtonFrag();
		public MButtonFrag shade2 = new MButtonFrag();

		public MLabelPart() {}

		public void init (Transform t, string name, int ico) {
			this.ico = ico;
			main.init (t.Find (name));
			shade1.init (t.Find (name + "/shade1"));
			shade2.init (t.Find (name + "/shade2"));
			}
		}
}
