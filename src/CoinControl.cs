/*
 * Models one collectible coin as a small state machine (Active, Fading, Free) driven once per
 * frame by update(dt). init must run first: it caches the child renderers under "item" and sets up
 * the kinetics, and import and start both rely on them. A coin is filled either from a saved
 * record (import) or by copying a template coin (start). process(source) sets the charged and
 * survives flags from the distance to a source object, and a trigger contact from a taken car sets
 * touched. The next update turns that into points and a fade.
 */
using UnityEngine;
using TCar.Save;


namespace TCar
{
	public class CoinControl : MonoBehaviour
	{
		/// <summary>
		/// Assigned by init, so -1 means init has not run yet.
		/// </summary>
		public int index = -1;// index in coins:List<CoinControl>
		public float value;
		public CoinType type;
		public CoinVars vars = new CoinVars();
		public CoinState state;
		public GameObject gob;
		public GameObject item;
		public MeshRenderer fore;
		public MeshRenderer ring;
		public MeshRenderer back;
		public BonKinetics kinex = new BonKinetics();


		public CoinControl()
		{
		}

        /// <summary>
        /// The child objects are found by the names "item", "fore", "ring" and "back", so the
        /// prefab must contain them.
        /// </summary>
        public void init(int i)
        {
			index = i;// index in List<CoinControl>
			gob   = gameObject;
			item  = gob.transform.Find("item").gameObject;
			fore  = item.transform.Find("fore").gameObject.GetComponent<MeshRenderer>();
			ring  = item.transform.Find("ring").gameObject.GetComponent<MeshRenderer>();
			back  = item.transform.Find("back").gameObject.GetComponent<MeshRenderer>();
			kinex.init(gob, item);
        }

		/*	initialize from SaveGame resources
		*/
        public void import(SaveCoin o)
        {
			value = o.value;
			type  = o.type;
			setSkin(CoinMaster.cm.lab.getCoin(o.type));
			// gravity, time and x are restored here, because vars.import below does not copy those
			// three fields.
			setState(o.state, o.activate, o.vars.time, o.vars.gravity, o.vars.x);
			vars.import(o.vars);
			kinex.import(o.kinex);
        }

		/*	initialize from a spawner
		*/
        public void start(CoinControl ct, Vector3 position, Vector3 impulse)
        {
			type = ct.type;
			value = ct.value;
			vars.aspeed        = ct.vars.aspeed;
			// Charge starts full (charge equals capacity), so a fresh coin is drawn steadily;
			// process only blinks a coin whose charge is exactly 0.
			vars.charge        = CoinPool.o.startCharge;
			vars.capacity      = CoinPool.o.startCharge;
			vars.charged       = true;
			vars.survives      = true;
			vars.touched       = false;
			vars.frame         = 0;
			setSkin(ct);
			// activate 1 shows the GameObject; time 0 and x 0 reset the fade phase, and gravity 5
			// sets the extra downward pull.
			setState(CoinState.Active, 1, 0f, 5f, 0f);
			setMotion(position, impulse);
		}

////-----------------------------------------------------------------------------
//// AI Tasks

		private void setSkin(CoinControl cc)
		{
			fore.material = cc.fore.material;
			ring.material = cc.ring.material;
			back.material = cc.back.material;
		}

		private void setMotion(Vector3 position, Vector3 impulse)
		{
			gob.transform.position = position;
			gob.GetComponent<Rigidbody>().AddForce(impulse);
		}

		/// <summary>
		/// process runs first, so rotation and gravity apply in every state. If a touched Active
		/// coin switches to Fading, the Fading block below runs in the same call with x = 0.
		/// </summary>
		public void update(float dt)
		{	process(dt);

			if(state == CoinState.Active)
			{	vars.discharge(dt);

				// Cease-Time for uncharged Coins
				if(vars.touched)
				{	Sounds.play(Sound.CoinPick01, Sound.CoinPick02, Sound.CoinPick03, Sound.CoinPick04, 1f, 5f);
					Scoring.awardPrize(CooSpace.World, gameObject, (int) value);
					SparkMaster.spawnSparks(gameObject.transform.position);
					GuiText.pop(GuiText.Pos.Head, 1.5f, "You collected "+value+" Points !");
					addForceY(3.5f);
					setSpeedA(1.5f, 3f);
					// Fading lasts 1.5 s of vars.time, with x counting up from 0 to drive the
					// cosine fade below.
					setState(CoinState.Fading, 0, 1.5f, 5f, 0f);
				}
			}

			if(state == CoinState.Fading)
			{	float cd = Mathf.Clamp01(Mathf.Cos(vars.x * Mathf.PI/3f) * 1.8f);
				if(cd < 0.75f)
				{	vars.charge = 0f;// make it visually disappear at next Process
				}
				vars.x += dt;
				vars.time -= dt;
				if(vars.time < 0f)
				{	setState(CoinState.Free, -1, 0f, 0f, 0f);
				}
			}
		}

		/// <summary>
		/// With charge exactly 0, the renderers follow the parity of the frame counter and blink
		/// every other call. The post-increment hides the coin on even counts, starting with frame
		/// 0. Any nonzero charge keeps it fully shown.
		/// </summary>
		private void process(float dt)
		{
			bool active;
			if(vars.charge == 0f)
			{	active = (vars.frame++ & 1) == 1;
			}
			else
			{	active = true;
			}

			fore.enabled = active;
			ring.enabled = active;
			back.enabled = active;


			// aspeed is in degrees per second, so this turns the visible item by aspeed*dt
			// degrees.
			itemRotateY(vars.aspeed * dt);
			// Adds a downward force on top of the Rigidbody's own gravity, scaled by the frame
			// time.
			addForceY(-vars.gravity * dt);
		}

		public void process(GameObject source)
		{
			if(state == CoinState.Active)
			{	float dist = Vector3.Distance(source.transform.position, gob.transform.position);
				// Both flags are recomputed on every call. discharge reads charged to decide
				// whether charge rises or falls.
				vars.charged  = (dist <= CoinPool.o.rangeCharge);
				vars.survives = (dist <= CoinPool.o.rangeSurvive);
				// A coin out of survive range fades only after its charge has drained to 0.
				if(!vars.survives & (vars.charge <= 0f))
				{	// far away and uncharged: faded out and disappeared
					setState(CoinState.Fading, 0, 1.5f, 5f, 0f);
				}
			}
		}


		private void setState(CoinState sta, int activate, float time, float gravity, float x)
		{	state = sta;
			vars.x = x;
			vars.time = time;
			vars.gravity = gravity;
			if(activate > 0)
			{	gob.SetActive(true);
			}
			if(activate < 0)
			{	gob.SetActive(false);
			}
		}

		private void setSpeedA(float rps1, float rps2)
		{
			// Converts revolutions per second to degrees per second; for example 1.5–3 rps gives
			// 540–1080 deg/s.
			vars.aspeed = Random.Range(rps1, rps2) * 360f;
		}

		private void addForceY(float y)
		{
			gob.GetComponent<Rigidbody>().AddForce(0f, y, 0f);
		}

		private void itemRotateY(float y)
		{
			item.transform.Rotate(0f, y, 0f);
		}


		private void OnTriggerEnter(Collider other)
		{
			CarControl cc = other.GetComponentInParent<CarControl>();
			if(cc != null)
			{	vars.touched |= cc.taken;
			}
		}

		private void OnCollisionEnter(Collision c)
		{
			// Every collision plays a ping from the CoinMaster's set, regardless of the coin's
			// state.
			Sounds.play(CoinMaster.cm.pings, 0.6f, 1f, 3f);
		}
	}
}// namespace
