/*
 * A static GameScore text is combined with a pool of eight Prize text floaters. init must run
 * first: it sets the cameras and the parent object that Prize.init uses when instancing the
 * prefab. awardPrize launches a sleeping prize and adds its value to the score. updateFrame
 * advances the score's pulse animation and, while any prize is active, moves every prize toward
 * the score object as it fades.
 */
using UnityEngine;

namespace TCar
{
// server for scores and other 3d-gui gameplay gameobjects
public class Scoring 
{
	// structure

	public static GameObject	parent;
	private static Camera		guiCam;
	private static Camera 		mainCam;

	// content

	public static PrizePool 	ppool = new PrizePool();
	public static GameScore		score = new GameScore();

	// functions

	// init refs
	public static void init(ScoringControl sc)
	{
		// Parent must be assigned before ppool.init, because each new Prize instance is parented
		// under it.
		parent = sc.scoringGob;
		guiCam = sc.guiCamera;
		mainCam = sc.mainCamera;
		score.init(sc.scoreGob, GameControl.o.startScore);
		ppool.init(sc.prizePfab);
	}

	// load from save
	public static void			import(Save.SaveScore o)
	{
		score.value = o.scoreValue;
		score.updateValue(0);
	}

	// award user with prize image
	public static void	awardPrize(CooSpace space, GameObject source, int value)
	{
		Prize prize = ppool.findPrize(PrizeState.Sleeping);

		// If all eight prizes are busy, no floater appears, but the score is still added.
		if(prize != null && prize.wakeup == false)
		{
			prize.start(space, source, value);
		}

		// show score
		scoreAdd(value);
	}

	public static void updateFrame()
	{
		score.updateFrame();
		ppool.updateFrame();
	}

	// show user his scores
	public static void	scoreAdd(int value)
	{
		score.updateValue(value);
	}

	// position source gameobject pos on 3d screen
	public static Vector3	toScreenPos(Vector3 wpos)
	{
		// The world point is converted to viewport coordinates of the main camera and then back
		// out through the GUI camera at depth 1. This places the prize over the same screen spot.
		Vector3 spos = mainCam.WorldToViewportPoint(wpos);
		spos.z = 1f;

		return guiCam.ViewportToWorldPoint(spos);
	}
}

// user visible score value
[System.Serializable]
public class GameScore 
{
	public float 		value;
	public GameObject 	go;
	public TextMesh 	tm1;
	public TextMesh 	tm2;
	public ScoreState 	state;
	public bool 		stateChange;
	public float 		angle;
	public float 		speed;

	// functions

	public void init(GameObject go, int value)
	{
		// setup data
		this.value = value;
		this.go = go;
		tm1 = go.transform.Find("value").GetComponent<TextMesh>();
		tm2 = go.transform.Find("value/shade").GetComponent<TextMesh>();
		
		// setup texts
		updateValue(0);
	}

	public void updateValue(int delta)
	{
		// increment value
		value += delta;
		updateText();

		// setup inflation
		stateChange = true;
	}
	
	public void updateFrame()
	{
		// The state is captured first so that a transition made in one branch is not also
		// processed by a later branch in the same frame.
		ScoreState st = state;
		bool change = bSemaphore.use(ref stateChange);

		if(st == ScoreState.Normal && change)
		{
			// The pulse runs as follows. Inflating at speed 4 takes angle from 0 to 1 in about
			// 0.25 s, and the scale goes from 0.9 to 1.3. Deflating at speed 2 then takes angle
			// from 1 to 2 in about 0.5 s, and the scale returns to 0.9.
			setState(ScoreState.Inflating, 4f, 0f);
		}

		if(st == ScoreState.Inflating)
		{
			animate(1);

			if(change) angle = 1f;

			if(angle > 1f)
			{
				setState(ScoreState.Deflating, 2f, angle);
			}
		}

		if(st == ScoreState.Deflating)
		{
			animate(2);

			// A new value during deflation resets angle to 1, which jumps back to peak size and
			// restarts the shrink.
			if(change) angle = 1f;

			if(angle > 2f)
			{
				setState(ScoreState.Normal, 0f, angle);
			}
		}
	}

	// functions

	// void animation for score text
	private void animate(int mode)
	{
		// values calculated
		float factor = Mathf.Sin(angle*Mathf.PI*0.5f)*0.4f + 0.9f;
		float alpha = Mathf.Sin(angle*Mathf.PI*0.5f)*0.4f + 0.9f;

		// process rotation
		angle += speed*Timing.dtime;

		// apply size values
		go.transform.localScale = Vector3.one*factor;
		// At the peak, alpha 1.3 gives the main text 1.43 and the shade 0.65.
		tm1.color = new Color(tm1.color.r, tm1.color.g, tm1.color.b, alpha*1.1f);
		tm2.color = new Color(tm2.color.r, tm2.color.g, tm2.color.b, alpha*0.5f);
	}

	// update char strings
	private void updateText()
	{
		tm1.text = value.ToString();
		tm2.text = tm1.text;
	}

	// setup states
	private void setState(ScoreState state, float speed, float angle)
	{
		// setup
		this.state = state;
		this.speed = speed;
		this.angle = angle;
	}
}

// gathers prizes on top of 3d screen
[System.Serializable]
public class PrizePool 
{
	public const int size = 8;
	public Prize[] prizes;
	/// <summary>
	/// Activity counter. start and each busy prize update increment it, and updateFrame zeroes it.
	/// Once every prize sleeps, prize updates stop until the next start.
	/// </summary>
	public static int lives;
	public static GameObject prizefab;

	// functions

	public void	init(GameObject prizefab)
	{
		lives = 0;
		PrizePool.prizefab = prizefab;
		prizes = new Prize[size];

		for(int i = 0; i < size; i++)
		{
			prizes[i] = new Prize();
			prizes[i].init(i);
		}
	}

	public void	updateFrame()
	{
		if(lives > 0)
		{
			lives = 0;

			foreach (Prize p in prizes) 
			{
				p.update();
			}
		}
	}

	public Prize findPrize(PrizeState state)
	{
		foreach (Prize p in prizes) 
		{
			// Prizes with a pending wakeup are skipped, so one prize is not handed out twice
			// before its update runs.
			if(p.state == state && !p.wakeup) return p;
		}

		return null;
	}
}

// singular prize image
[System.Serializable]
public class Prize 
{
	public int 		id;
	public int		value;
	public float 	time;
	public float 	dura;
	public float 	speed;
	public float 	alpha;
	public Vector3 	delta = Vector3.zero;
	public TextMesh		tmesh;
	public GameObject 	go;
	public GameObject	source;
	public CooSpace		space;
	public PrizeState 	state;
	public bool 		wakeup;

	// functions

	public void init(int i)
	{
		id = i;
		go = MonoBehaviour.Instantiate(PrizePool.prizefab);
		tmesh = go.GetComponentInChildren<TextMesh>();
		// Instances are named Prize01 through Prize08.
		go.name = "Prize" + (i+1).ToString("00");
		go.transform.parent = Scoring.parent.transform;
		go.SetActive(false);

		setValue(0);
		setMove(0f, 0f);
		setState(PrizeState.Sleeping, 0f);
	}

	public void start(CooSpace space, GameObject source, int value)
	{
		this.space = space;
		this.source = source;
		setValue(value);
		wakeup = true;
		PrizePool.lives++;
	}
	
	public void update()
	{
		PrizeState st = state;
		bool change = bSemaphore.use(ref wakeup);

		if(st == PrizeState.Sleeping && change)
		{
			// A world-space source is projected onto the GUI plane. A screen-space source is used
			// as is and gets the faster speed 1.6.
			if(space == CooSpace.World)
			{
				setMove(1f, 1f);
				go.transform.position = Scoring.toScreenPos(source.transform.position);
			}

			if(space == CooSpace.Screen)
			{
				setMove(1.6f, 1f);
				go.transform.position = source.transform.position;
			}

			go.SetActive(true);
			// The moving phase lasts 1 second; stateTimeout compares against Timing.ctime.
			setState(PrizeState.Moving, 1f);
			PrizePool.lives++;
		}

		if(st == PrizeState.Moving)
		{
			animate();

			if(stateTimeout())
			{
				go.SetActive(false);
				setState(PrizeState.Sleeping, 0f);
			}

			PrizePool.lives++;
		}
	}

	private void animate()
	{
		float dt = Timing.dtime;
		Vector3 dir = (Scoring.score.go.transform.position - go.transform.position).normalized;
		// Only x and y accelerate toward the score. delta starts at (0, speed*3, 0), so with speed
		// 1 the prize first rises at 3 units/s, then curves toward the score.
		delta.x += dir.x*16f*speed*dt;
		delta.y += dir.y*16f*speed*dt;
		go.transform.position += delta*dt;

		// alpha dissolve
		alpha = Mathf.MoveTowards(alpha, 0.5f, dura*0.5f*dt);
		setAlpha();
	}

	private void setAlpha()
	{
		Color col = tmesh.color;
		tmesh.color = new Color(col.r, col.g, col.b, alpha);
	}

	private void setValue(int value)
	{
		this.value = value;
		tmesh.text = value.ToString();
	}

	private void setMove(float speed, float alpha)
	{
		this.speed = speed;
		this.alpha = alpha;
		delta = new Vector3(0f, speed*3f, 0f);
	}

	private void setState(PrizeState state, float duration)
	{
		// up to usage
		time = Timing.ctime;
		dura = duration;
		this.state = state;
	}

	private bool stateTimeout()
	{
		return Timing.ctime > time + dura;
	}
}

}
