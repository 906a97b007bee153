/*
 * Animates smoke from fixed pools of pre-built items, 150 balls and 20 clouds, created by init
 * from prefabs on the SmokesControl. startSmoke fills a shared template and hands it to the next
 * asleep item in the matching pool, scanning round-robin from the pool cursor; when none is asleep
 * the request is dropped. updateFrame has to run every frame: each item steps through Asleep,
 * Wakeup, Active, Fading and back to Asleep. It is placed at its source on wakeup, then drifts,
 * rises and grows, and loses alpha while fading. import restores both pools and their items from
 * save data.
 */
using UnityEngine;
using System;

namespace TCar
{
	public class Smokes
	{
		public static SmokesControl sc;
		/// <summary>
		/// The pool sizes are read only by init, so a change takes effect only if made before init
		/// runs.
		/// </summary>
		public static int ballCount = 150;
		public static int cloudCount = 20;
		/// <summary>
		/// Shared template written by startSmoke and copied by SmokeItem.start, so a request
		/// allocates nothing; type None skips creating any scene object.
		/// </summary>
		private static SmokeItem si = new SmokeItem (0, SmokeType.None);
		public static SmokePool balls = new SmokePool ();
		public static SmokePool clouds = new SmokePool ();
		
		public Smokes ()
		{
		}

		//--- init -----------------------------------------------------------------
		
		public static void init (SmokesControl scon)
		{
			// sc has to be set before the items are built, since the SmokeItem constructor takes
			// prefabs and parents from Smokes.sc.
			Smokes.sc = scon;
			balls.pos = 0;
			clouds.pos = 0;
			balls.items = new SmokeItem[ballCount];
			clouds.items = new SmokeItem[cloudCount];
			for (int i = 0; i < cloudCount; i++)
				clouds.items [i] = new SmokeItem (i, SmokeType.Cloud);
			for (int i = 0; i < ballCount; i++)
				balls.items [i] = new SmokeItem (i, SmokeType.Ball);
		}
		
		public static void import (TCar.Save.SaveSmokes o)
		{
			balls.import (o.balls);
			clouds.import (o.clouds);
		}

		//--- start ----------------------------------------------------------------

		public static void startSmoke (SmokeType type, GameObject source, float speed, float radius, float radmax, float spread, Color color)
		{
			// start copies every field here except type, so a pooled item keeps the type of its
			// own pool.
			si.type = type;
			si.source = source;
			si.speed = speed;
			si.radS = radius;
			si.radSm = radmax;
			si.spread = spread;
			si.color = color;
			SmokeItem so = null;
			if (type == SmokeType.Ball)
				so = findItem (balls, SmokeState.Asleep);
			if (type == SmokeType.Cloud)
				so = findItem (clouds, SmokeState.Asleep);
			if (so != null)
				so.start (si);
		}
		
		//--- update ---------------------------------------------------------------
		
		public static void updateFrame ()
		{
			// Asleep items are updated too; for them update only refreshes the state maker values.
			foreach (SmokeItem s in balls.items)
				s.update ();
			foreach (SmokeItem s in clouds.items)
				s.update ();
		}
		
		//--- include --------------------------------------------------------------
		
		private static SmokeItem findItem (SmokePool so, SmokeState state)
		{
			// Checks at most one full cycle starting at pos. On a match pos stays on the found
			// item, so the next search starts there; after a full cycle with no match n is 0 and
			// null is returned.
			int n = so.items.Length;
			for (; n > 0; n--) {
				if (so.items [so.pos].sm.state == state)
					break;
				so.pos = (so.pos + 1) % so.items.Length;
			}
			return n > 0 ? so.items [so.pos] : null;
		}
	}

	[Serializable]
	public class SmokePool
	{
		public int pos;
		public SmokeItem[] items;

		public SmokePool ()
		{
		}

		/// <summary>
		/// Expects init to have built items and o.items to hold at least as many entries.
		/// </summary>
		public void import (TCar.Save.SaveSmokePool o)
		{
			pos = o.pos;
			for (int i = 0; i < items.Length; i++)
				items [i].import (o.items [i]);
		}

	}

	[Serializable]
	public class SmokeItem
	{
		public StateMaker<SmokeState> sm = new StateMaker<SmokeState> ();
		public SmokeType type;
		public int index;
		public float speed, spread;				// in [m/s] and in [deg] wide
		public float radS, radSm;				// start and max radius of smoke ball
		public float radD, rangeD;				// spread in sphere direction
		public Vector3 vel, rot, dirD;			// velocity and rotation
		public Color color;
		public GameObject go, goc, source;
		public SpriteRenderer sren;
		public MeshRenderer mren;
		public Material mate;
		
		public SmokeItem (int i, SmokeType t)
		{
			type = t;
			sm.setState (SmokeState.Asleep);
			if (t == SmokeType.None)
				return;
			
			if (t == SmokeType.Ball) {
				// The integer Range excludes its upper bound, so tv is 1 or 2 with equal chance,
				// choosing between the two ball prefabs.
				int tv = UnityEngine.Random.Range (1, 3);
				if (tv == 1)
					create (i, "A", Smokes.sc.prefabBall1, Smokes.sc.smokeBalls);	// relativly transparent
				if (tv == 2)
					create (i, "B", Smokes.sc.prefabBall2, Smokes.sc.smokeBalls);	// definitly dense
				sren = goc.GetComponent<SpriteRenderer> ();
			}
			if (t == SmokeType.Cloud) {
				create (i, "C", Smokes.sc.prefabCloud, Smokes.sc.smokeClouds);
				mren = goc.GetComponent<MeshRenderer> ();
				mate = mren.material;
			}
			
			// Stays hidden until the first animate call switches it on.
			go.SetActive (false);
		}

		public void import (TCar.Save.SaveSmokeItem o)
		{
			speed = o.speed;
			spread = o.spread;
			radS = o.radS;
			radSm = o.radSm;
			radD = o.radD;
			rangeD = o.rangeD;
			vel = o.vel;
			rot = o.rot;
			dirD = o.dirD;
			color = o.color;
			if (sren != null)
				sren.color = o.srenColor;
			if (mate != null)
				mate.color = o.mateColor;
			type = o.type;
			source = o.source;
			sm.setState (o.state);
			go.SetActive (o.active > 0);
			go.transform.position = o.tm.position;
			go.transform.rotation = o.tm.rotation;
		}

		private void create (int i, string prefix, GameObject prefab, GameObject parent)
		{
			index = i;
			go = MonoBehaviour.Instantiate (prefab);
			// Names are 1-based and zero-padded, so index 4 with prefix "B" gives "B005".
			go.name = prefix + (i + 1).ToString ("000");
			go.transform.parent = parent.transform;
			// The prefab needs a child named "Item": the child is offset, scaled and recolored,
			// while go carries position, rotation and movement.
			goc = go.transform.FindChild ("Item").gameObject;
		}

		public void start (SmokeItem o)
		{
			source = o.source;
			speed = o.speed;
			radS = o.radS;
			radSm = o.radSm;
			spread = o.spread;
			color = o.color;
			// Wakeup is picked up on the next update call.
			sm.setState (SmokeState.Wakeup);
		}

		public void update ()
		{
			// The state checks run in sequence without else, so one call can take an item from
			// Wakeup to Active and animate it in the same frame.
			sm.updateValues ();
			if (sm.stateC == SmokeState.Wakeup) {
				activate ();
				sm.setState (SmokeState.Active, 2);
			}
			if (sm.stateC == SmokeState.Active) {
				animate (false);
				if (sm.timeout)
					sm.setState (SmokeState.Fading, 2);
			} 
			if (sm.stateC == SmokeState.Fading) {
				animate (true);
				if (sm.timeout) {
					sm.setState (SmokeState.Asleep);
					go.SetActive (false);
				}
			}
		}

		private void activate ()
		{
			Transform src = source.transform;
			// A shared helper transform used as scratch space to build a random direction; each
			// call overwrites its position and rotation.
			Transform spin = Smokes.sc.transformer.transform;
			spin.position = src.position;
			spin.rotation = src.rotation;
			// Turns spin.right by up to spread degrees about the source's up axis; with spread 20
			// the launch direction lies within 20° either side of the source's right axis.
			spin.Rotate (0, UnityEngine.Random.Range (-spread, spread), 0);
			spin.Rotate (UnityEngine.Random.Range (-180f, 180f), 0, 0);
			float rs = 0;				// rotation speed
			radD = 0;					// spread in sphere direction, start wt zero
			dirD = spin.right;			// generate a random direction
			// Final distance of the visible child from the item centre; radD grows toward it while
			// animating.
			rangeD = UnityEngine.Random.Range (0.06f, 0.24f);
			if (type == SmokeType.Ball) {
				rs = 4;
				sren.color = new Color (color.r, color.g, color.b, color.a);
			}
			if (type == SmokeType.Cloud) {
				rs = 3;
				mate.color = new Color (color.r, color.g, color.b, color.a);
			}
			vel = spin.right * speed;
			// Euler angles applied by animate on each call, each axis within ±rs (4 for balls, 3
			// for clouds).
			rot = new Vector3 (UnityEngine.Random.Range (-rs, rs), UnityEngine.Random.Range (-rs, rs), UnityEngine.Random.Range (-rs, rs));
			go.transform.position = src.position;
			go.transform.rotation = src.rotation;
		}

		private void animate (bool fade)
		{
			float dt = Timing.dtime;
			// Smoke rises by adding 0.5·dt upward each call, and drag is 1 − dt clamped to at most
			// 0.5 removed, so at dt 0.02 velocity keeps 98% per call.
			Vector3 grav = Vector3.up * dt * 0.5f;
			float drag = 1.0f - Mathf.Clamp (dt, 0.0f, 0.5f);
			go.transform.position += vel * dt;
			go.transform.Rotate (rot);
			if (type == SmokeType.Ball) {
				goc.transform.localPosition = dirD * radD;		// distribute in sphere
				// Keeps the ball sprite facing the main camera.
				goc.transform.LookAt (Smokes.sc.mainCamera.transform.position);
				goc.transform.localScale = new Vector3 (radS, radS, radS);
				if (fade)
					sren.color = fadedColor (sren.color, dt);
			}
			if (type == SmokeType.Cloud) {
				// These are quaternion components in [-1, 1], not angles, so each axis scale
				// ranges from 0.6 to 1.4 times radS as the cloud tumbles.
				float rx = go.transform.localRotation.x * 0.4f + 1;
				float ry = go.transform.localRotation.y * 0.4f + 1;
				float rz = go.transform.localRotation.z * 0.4f + 1;
				goc.transform.localScale = new Vector3 (radS * rx, radS * ry, radS * rz);
				if (fade)
					mate.color = fadedColor (mate.color, dt);
			}
			if (!go.activeSelf)
				go.SetActive (true);
			vel = (vel + grav) * drag;
			// The radius grows toward radSm by 0.25 per second: from 0.5 to 1.5 takes 4 s.
			radS = Mathf.MoveTowards (radS, radSm, dt * 0.25f);
			radD = Mathf.MoveTowards (radD, rangeD, dt * 0.4f);	// spread until degree of spread
		}

		private Color fadedColor (Color c, float dt)
		{
			// Alpha falls by 0.5 per second, so a fully opaque color reaches 0 after 2 s of
			// fading.
			return new Color (c.r, c.g, c.b, Mathf.MoveTowards (c.a, 0, dt * 0.5f));
		}
	}
}
