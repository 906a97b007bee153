/*
 * Wraps the parts of a menu button. MButtonFrag remembers the starting color of a transform's
 * TextMesh or SpriteRenderer, then restores, tints, fades or copies colors and sprites, some of
 * them from another fragment. MButtonActions, MButtonStates and MButtonEvents are flag holders
 * that clear() resets. Call init before the other MButtonFrag methods, which do nothing while tm
 * is null.
 */
using UnityEngine;

namespace TCar.Menu {
// --- MButtonFrag ---------------------------------------------------

	public class MButtonFrag {                  

		public Transform tm;
		public TextMesh tmesh;
		public SpriteRenderer spren;

		/// <summary>
		/// Base color captured by init; restoreColor and setAlpha work from it, not from the
		/// renderer's current color.
		/// </summary>
		public Color color;

		public MButtonFrag() { }

		// 1..

		public void init( Transform tm ) {                                  
  
			this.tm = tm;
			
			if( tm != null ) { 
				 	// Black is kept when the transform has neither component; when it has both,
				 	// the sprite color is read last and wins.
				 	color = Color.black;
	
					tmesh = tm.GetComponent<TextMesh>();
					if( tmesh != null ) {
						color = tmesh.color;
					}	

					spren = tm.GetComponent<SpriteRenderer>();
					if( spren != null ) {  
						color = spren.color;	
					}	
			}
		}

		// 2..

		public void restoreColor() {   
			if( tm != null ) {
		if( tmesh != null ) {									
			tmesh.color = color;     
		}	
		if( spren != null ) {									
			spren.color = color;
		}
			}
		}
		public void setColor( MButtonFrag o ) {   
			if( tm != null ) {
		if( tmesh != null ) {									
			tmesh.color = o.tmesh.color;     
		}	
		if( spren != null ) {									
			spren.color = o.spren.color;
		}
			}
		}
		public void setColor( Color c ) {   
			if( tm != null ) {
		if( tmesh != null ) {									
			tmesh.color = c;     
		}	
		if( spren != null ) {									
			spren.color = c;
		}
			}
		}
		           
		/// <summary>
		/// Color times Color multiplies per channel, so alpha (1,1,1,0.5) on a stored color
		/// (1,0.5,0,1) gives (1,0.5,0,0.5); the stored color itself is unchanged.
		/// </summary>
		public void setAlpha( Color alpha ) {
			if( tm != null ) {
		if( tmesh != null ) {									
			tmesh.color = color * alpha;     
		}
		if( spren != null ) {									
			spren.color = color * alpha;
		}
			}
		}			
		
		public void loadColor( MButtonFrag o ) {
			if( tm != null ) {
		// Unlike setColor, this also replaces the stored base color, so a later restoreColor
		// returns to o's color.
		color = o.color;					
		if( tmesh != null ) {									
			tmesh.color = o.tmesh.color;     
		}
		if( spren != null ) {									
			spren.color = o.spren.color;
		}
			}
		}	            
		public void loadSprite( MButtonFrag o ) {  	
			if( tm != null ) { 											
		// Scale is copied even when this fragment has no SpriteRenderer.
		tm.localScale = o.tm.localScale;
		if( spren != null ) {									
			spren.sprite = o.spren.sprite;
		}
			}
		}
	}


// --- MButtonActions ----------------------------------------------

	public class MButtonActions {

		public bool press;
		public bool release;
		public bool hold;  
        public Vector3 spos;

		public bool pressed;
		public bool released;

		public MButtonActions() { }

		/// <summary>
		/// pressed and released are left as they are.
		/// </summary>
		public void clear() {
			press = false;
			release = false;  
			hold = false;
			spos = Vector3.zero;
		}

		/// <summary>
		/// A dir above zero logs down, below zero rels, and zero none.
		/// </summary>
		public static void log( string name, int id, int dir ) {
			string text = "none";
			if( dir > 0 ) text = "down";
			if( dir < 0 ) text = "rels";
   
			Debug.LogWarning( "MenuButton.action() " + name + ", " + id + ", " + text );
		}

		/// <summary>
		/// Unlike the other overload, a zero dir logs nothing.
		/// </summary>
		public static void log( ButtonType type, string name, int id, int dir ) {

			if( dir > 0 ) Debug.LogWarning( "MenuButton.action() " + type + ", " + name + ", " + id + ", down" );
			if( dir < 0 ) Debug.LogWarning( "MenuButton.action() " + type + ", " + name + ", " + id + ", rels" );
		}
	}

// --- MButtonStates ----------------------------------------------

	public class MButtonStates {

		public bool down;
		public bool selected;

		public MButtonStates() { }

		public void clear() {
			down = false;
			selected = false;
		}
	}

// --- MButtonEvents ----------------------------------------------

	public class MButtonEvents {

		public bool pressed;
		public bool released;  
		public bool newSkin;    
		public bool newText;
		public bool newAlpha;
		public bool newDown;

		public MButtonEvents() { }

		public void clear() {
			pressed = false;
			released = false;
			newSkin = false;
			newText = false;
			newAlpha = false;
			newDown = false;
		}
	}
}
