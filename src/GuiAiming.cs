/*
 * Runs the aiming interface as a single scene-wide MonoBehaviour. init must run after GuiControl.o
 * is set: it spawns one minimap gismo for each selectable object in three scene groups, then loads
 * and resets a pointing control and a choosing control from the controls object. updateFrame
 * passes each frame on to both controls. lockOnAim and lockOff move the pointer's target lock onto
 * the current aim object or clear it, update name slot 2 and play a sound. AimGoal holds the
 * destination dial state: activate switches its rings and filler, and animateIcons spins a ring
 * and plays a fading flash.
 */
using UnityEngine;

namespace TCar
{
    public class GuiAiming : MonoBehaviour
    {
        public GameObject controls;
        public GameObject Gismos;
        public GameObject gismoNorm;

        public GameObject sceneHouses;
        public GameObject sceneTrees;
        public GameObject sceneCars;
        public Sprite spriteHouses;
        public Sprite spriteTrees;
        public Sprite spriteCars;

        /// <summary>
        /// Set in Awake so other code can reach the instance; init itself reads GuiControl.o, so it
        /// has to run after that instance exists.
        /// </summary>
        public static GuiAiming o;
		private GuiControl gc;
		
		public AimGoal goal = new AimGoal ();
		public AimPointing pointer = new AimPointing ();
		public AimChoosing chooser = new AimChoosing ();
		
		public GuiAiming ()
		{
		}
		
		private void Awake ()
		{
			GuiAiming.o = this;
		}

		public void init ()
		{
			// gc must be set before the inload calls, which receive it.
			gc = GuiControl.o;
			createGismos ();
			goal.init ();
			pointer.inload (controls, gc, "Aiming/Pointing");
			pointer.reset ();
			pointer.activate (0, 0);
			chooser.inload (controls, gc, "Aiming/Choosing");
			chooser.reset ();
		}
		
		public void updateFrame ()
		{
			pointer.updateFrame ();
			chooser.updateFrame ();
		}

		public void lockOnAim ()
		{
			ObjectInfo aoi = ObjectMaster.getMyAimInfo ();
			// A null aim info counts as unsuitable, so aiming at nothing falls through to lockOff.
			bool suits = aoi == null ? false : aoi.selectable;
			if (suits) {
				pointer.target.lockOn (aoi);						// lock pointer onto object 
				ObjectMaster.updateCurNames (2, ObjectMaster.selector.oi.label);
				Sounds.play (Sound.FxLockOn10, 0.75f);
			} else
				lockOff ();
		}
		
		public void lockOff ()
		{
			// Read before clearing so the unlock sound plays only when a lock existed; a call with
			// no lock is silent but still blanks name slot 2.
			bool had = pointer.target.has;			// had lock on?
			pointer.target.lockClear ();
			ObjectMaster.updateCurNames (2, string.Empty);
			if (had)
				Sounds.play (Sound.FxLockOff10, 1.0f);
		}

	    public void createGismos ()
	    {
			// gid is passed by ref through all three sets, so numbering runs on: three selectable
			// houses get g00 to g02 and the first selectable tree gets g03.
			int gid = 0;
			bool ret = true;
			// The &= operator does not short-circuit, so every set is still built after an earlier
			// one fails, and the warning fires if any set returns false.
			ret &= createGismoSet (sceneHouses.transform, "_house", ref gid, spriteHouses);
			ret &= createGismoSet (sceneTrees.transform, "_tree", ref gid, spriteTrees);
			ret &= createGismoSet (sceneCars.transform, "_car", ref gid, spriteCars);
			if (!ret)
				Debug.LogWarning ("GuiAiming.createGismos: Unexpected: Some GameObject.Transform(s) were not found !");
	    }

		private bool createGismoSet (Transform t, string suffix, ref int gid, Sprite sp)
		{
			// Returns false only for a missing transform; children without ObjectInfo or not
			// selectable are skipped and do not change the result.
			if (t == null)
				return false;
			for (int i = 0; i < t.childCount; i++) {
				ObjectInfo oi = t.GetChild (i).GetComponent<ObjectInfo> ();
				if (oi == null)
					continue;
				// create minimap gismos
				if (oi.selectable) {
					// The clone is reparented under Gismos and then given the template's local
					// position, so every gismo starts at the same offset.
					GameObject gso = Instantiate (gismoNorm);
					GismoInfo gi = gso.GetComponent<GismoInfo> ();
					gso.transform.Find ("sym1").GetComponent<SpriteRenderer> ().sprite = sp;
					gi.id = gid;
					gi.oi = oi;
					gi.gtype = GismoType.ThisCar;
					// The "00" format pads to two digits, so gid 7 in the tree set gives
					// "g07_tree"; from 100 on the number has three digits.
					gso.name = "g" + gid.ToString ("00") + suffix;
					gso.transform.parent = Gismos.transform;
					gso.transform.localPosition = gismoNorm.transform.localPosition;
					gid++;
				}
			}
			return true;
		}

	} // class

    //--- aiming minor classes ----------------------------------- 

	public class AimGoal
	{
		public bool active;
		public float rotSpeed;
		public bool flashOn;
		public float flashPos;
		public float flashSpeed;

		private GuiControl gc;

		public AimGoal ()
		{
		}
	
		public void init ()
		{
			gc = GuiControl.o;
			reset (false);
		}
		
		/// <summary>
		/// Restores the defaults; the flash runs only when the goal becomes active, starting at
		/// phase 0.1π and advancing π radians per second.
		/// </summary>
		public void reset (bool activ)
		{
			active = activ;
			rotSpeed = -30;
			flashOn = activ;
			flashPos = Mathf.PI * 0.1f;
			flashSpeed = Mathf.PI;
		}
		
		public void activate (int a)
		{
			// When the value taken from ObjectMaster.reaimed is true, the rings still switch but
			// the gong and the message are skipped.
			bool repaiming = bSemaphore.use (ref ObjectMaster.reaimed);
			// Code 1 turns both rings and the filler on, code 0 keeps ring1 and turns ring2 and
			// the filler off; other codes do nothing.
			if (a == 1) {
				reset (true);
				gc.icons.dial.ring1.SetActive (true);
				gc.icons.dial.ring2.SetActive (true);							// reactivate rotating ring2
				gc.icons.dial.filler.enabled = true;
				if (!repaiming) {
					Sounds.play (Sound.BfxGongAShort01, 1.0f);
					GuiText.pop (GuiText.Pos.Head, 1.0f, "You have reached your destination !");
				}
			}
			if (a == 0) {
				reset (false);
				gc.icons.dial.ring1.SetActive (true);
				gc.icons.dial.ring2.SetActive (false);						// deactivate rotating ring2
				gc.icons.dial.filler.enabled = false;
				if (!repaiming)
					Sounds.play (Sound.BfxAccGong01, 0.5f);
			}
		}
		
		public void animateIcons (GameCar myCar)
		{
			float dt = Timing.dtime;
			// ring2 spins about z at rotSpeed degrees per second (-30 after reset) only while the
			// engine is not idling.
			if (myCar.cc.sub.engine.state != EngineState.Idling)
				gc.icons.dial.ring2.transform.Rotate (0, 0, rotSpeed * dt);
			if (flashOn) {
				// The negative half of the sine is clamped to 0, and the 0.3 power lifts small
				// values so the filler looks bright for most of the pulse: sin 0.1 gives alpha
				// about 0.5.
				float sin = Mathf.Clamp (Mathf.Sin (flashPos), 0, 1000);	
				float a = Mathf.Clamp01 (Mathf.Pow (sin, 0.3f));
				gc.icons.dial.filler.color = new Color (1, 1, 1, a);
				flashPos += flashSpeed * dt;
				// With phase moving from 0.1π at π per second, the sine reaches 0 after about 0.9
				// s and the flash stops, leaving the last alpha in place.
				if (sin <= 0)
					flashOn = false;
			}
		}
	}
}
