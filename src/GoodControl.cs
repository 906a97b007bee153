using UnityEngine;

namespace TCar
{
// goodie class

public class GoodControl : MonoBehaviour
{
	public int		 	index = -1;
	public string	 	label = string.Empty;
	public GoodType 	type;
	public GoodGroup	group;
	public ItemControl	item;
	public GameObject	gob;
	public GoodBall		ball = new GoodBall();
	public GoodIcon		icon = new GoodIcon();
	public GoodState	state;
	public GoodVars		vars = new GoodVars();
	public BonKinetics	kinex = new BonKinetics();

	public void init(int i)
	{
		index = i;
		gob = gameObject;
		vars.init(this);
		ball.init(this);
		icon.init(this);
		kinex.init(gob, icon.go);
	}

	public void import(Save.SaveGood o)
	{
		// copy params
		label = o.label;
		type = o.type;
		// group must be set before setSkin, because icon.customize activates sides by gc.group.
		group = o.group;
		item = o.item;

		// setup gameo data
		setSkin(GoodMaster.gm.lab.getGood(o.type));

		// setup object params
		setState(o.state, o.activate, o.vars.time, o.vars.gravity, o.vars.alpha, o.vars.x);

		// setup custom params
		vars.import(o.vars);
		kinex.import(o.kinex);
	}

	public void start(GoodControl gt, Vector3 iposition, Vector3 iforce)
	{
		// copy params
		label = gt.label;
		type = gt.type;
		// group must be set before setSkin, because icon.customize activates sides by gc.group.
		group = gt.group;
		item = gt.item;

		// setup custom params
		vars.reset();
		vars.touched = false;
		vars.arot1 = gt.vars.arot1;
		vars.arot2 = gt.vars.arot2;
		vars.adrag = gt.vars.adrag;

		// setup gameo data
		setSkin(gt);

		// setup object params
		setState(GoodState.Active, 1, 0f, 5f, 1f, 0f);

		// setup gameo-object params
		gob.transform.position = iposition;
		gob.GetComponent<Rigidbody>().AddForce(iforce);
	}

	private void setSkin(GoodControl gct)
	{
		// A null source leaves the current skin in place.
		if(gct != null)
		{
			ball.customize(gct.ball);
			icon.customize(gct.icon);
		}
	}

	public void update(float dt)
	{
		// icon rotation
		process(dt);

		// disappear when touched...
		if(state == GoodState.Active & vars.touched)
		{
			// loop protection
			vars.touched = false;

			// let it collected-by-car
			bool collected = CarMaster.collectGood(this);

			// touched is already cleared, so a refused collect leaves the good Active until a new
			// touch.
			if(collected)
			{
				// play bonus fx at this point
				collectedFx();
			}
		}

		// dispose when faded-off
		if(state == GoodState.Fading & vars.time <= 0f)
		{
			// Fading lasts the 1.5 s set in collectedFx, then the object is hidden and returned to
			// Free.
			gob.SetActive(false);
			setState(GoodState.Free, -1, 0f, 0f, 1f, 0f);
		}
	}

	// called from item collector, when car has taken good to its purse
	private void		collectedFx()
	{
		// spawn sparks
		Sounds.play(Sound.CoinPick01, Sound.CoinPick02, Sound.CoinPick03, Sound.CoinPick04, 1.0f, 5);
		SparkMaster.spawnSparks(this.gameObject.transform.position);
		// The Fading state sets alpha 0.5, which makes updateRender blink the good while it fades.
		addForceY(3.5f);

		// setup object
		setState(GoodState.Fading, 0, 1.5f, 5f, 0.5f, 0f);
	}

	private void process(float dt)
	{
		// --- render
		vars.updateRender();

		// --- move

		// apply gravity
		addForceY(-vars.gravity*dt);	

		// --- rotation of icon
		Vector3 campos = GoodMaster.gm.mainCamera.transform.position;

		// rotate ball towards camera
		ball.go.transform.LookAt(campos);
		// The spin rate eases toward 60 degrees per second at adrag degrees per second per second.
		vars.arot1 = Mathf.MoveTowards(vars.arot1, 60f, vars.adrag*dt);
		// This swings ±270 degrees per second, with a period of 2π/0.4 ≈ 15.7 s of vars.x.
		vars.arot2 = Mathf.Sin(vars.x*0.4f)*270f;

		// apply to icon
		iconRotate(vars.arot1*dt);
		ballRotate(vars.arot2*dt);

		// --- global time
		vars.x += dt;

		// --- local time
		vars.time -= dt;
	}

	private void		iconRotate(float y)
	{
		icon.go.transform.Rotate(0f, y, 0f);
	}

	private void		ballRotate(float z)
	{
		ball.st.gameObject.transform.Rotate(0f, 0f, z);
	}

	public void			setState(GoodState sta, int activate, float time, float gravity, float alpha, float x)
	{
		// setup vars
		state = sta;
		// An activate value of 0 leaves the object's active state unchanged.
		vars.x = x;
		vars.time = time;
		vars.gravity = gravity;
		vars.alpha = alpha;

		// activate or deactivate gameo
		if(activate > 0) gob.SetActive(true);
		if(activate < 0) gob.SetActive(false);
	}

	private void addForceY(float y)
	{
		gob.GetComponent<Rigidbody>().AddForce(0f, y, 0f);
	}

	// --- queries ---

	public bool		isLoadable()
	{
		return group == GoodGroup.Items & item != null;
	}

	// --- events ---

	private void 		OnTriggerEnter(Collider other) 
	{
		// what collides here?
		CarControl cc = other.GetComponentInParent<CarControl>();

		// detect if car collides...
		if(cc != null)
		{
			// |= keeps an earlier touch until update consumes it; only a car with taken set
			// counts.
			vars.touched |= cc.taken;
		}
	}

	private void		OnCollisionEnter(Collision c) 
	{
		if(state == GoodState.Active)
		{
			// x saturates at a relative speed of about 3.1, o at 5, and v at about 14.3.
			float x = Mathf.Clamp01(c.relativeVelocity.magnitude*0.32f);		// impuls
			float o = 0.5f + Mathf.Clamp01(c.relativeVelocity.magnitude*0.2f);	// diap
			float v = 0.45f + Mathf.Clamp01(c.relativeVelocity.magnitude*0.07f);// pitch

			// put sounds here
			if((index&1) == 0) Sounds.play(Sound.BfxBoingUp01, x, v, 5);
			// Goods alternate between two sounds by the parity of their index.
			if((index&1) == 1) Sounds.play(Sound.BfxBumpDamp01, x, o, 5);
		}
	}
};

}
