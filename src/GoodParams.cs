/*
 * Per-good state plus links to the good's ball sprite and its two-sided icon. init locates child
 * objects by fixed names, so the prefab hierarchy must contain them. customize copies another
 * good's look onto these links, and updateRender blinks the renderers while the good fades.
 */
using UnityEngine;

namespace TCar
{
[System.Serializable]
public class GoodVars
{
	public bool 	touched;
	
	// angular vars
	public float 	arot1;
	public float 	arot2;
	public float 	adrag;

	// vertical vars
	public float 	gravity;
		
	// gameplay
	public float	time;
	public float	x;
	public int		frame;
	public float 	alpha;
	private bool	on;
	private bool	on0;

	private GoodControl gc;

	// functions

	public void		init(GoodControl gcon)
	{
		// setup links
		gc = gcon;
		
		// Reset clears only the render flags, alpha and frame; touched, rotation, gravity, time
		// and x keep their values until set elsewhere.
		reset();
	}

	public void		import(Save.SaveGoodVars o)
	{
		frame = o.frame;
		alpha = o.alpha;
		touched = o.touched;
		arot1 = o.arot1;
		arot2 = o.arot2;
		adrag = o.adrag;
		gravity = o.gravity;
		time = o.time;
		x = o.x;
	}

	public void		reset()
	{
		on = true;
		on0 = false;
		alpha = 1f;
		frame = 0;
	}

	public void		updateRender()
	{
		// At full alpha the good stays visible. Below 1 the frame counter alternates visibility,
		// so it shows only on odd frames: frame 0 is hidden, frame 1 shown, frame 2 hidden.
		on = alpha < 1f ? (frame++&1) == 1 : true;

		// Renderers are toggled only when visibility changes from the previous frame, not every
		// frame.
		if(on != on0)
		{
			gc.ball.enable(on);
			gc.icon.enable(on);
		}

		on0 = on;
	}
};

[System.Serializable]
public class GoodBall
{
	public GameObject			go;
	public Transform			st;
	public SpriteRenderer		sr;

	private GoodControl			gc;

	// functions
	
	public void init(GoodControl gc)
	{
		// init internals
		go = gc.gob.transform.Find("ball").gameObject;
		// The sprite child "spr" must exist under "ball", otherwise the Find result is null and
		// the next line throws.
		st = go.transform.Find("spr");
		sr = st.gameObject.GetComponent<SpriteRenderer>();
	}

	public void enable(bool on)
	{
		sr.enabled = on;
	}

	// copy all params of given ball to this ball
	public void	customize(GoodBall ball)
	{
		st.localPosition = ball.st.localPosition;
		st.localRotation = ball.st.localRotation;
		st.localScale = ball.st.localScale;
		sr.sprite = ball.sr.sprite;
	}
};

[System.Serializable]
public class GoodIcon
{
	public GameObject		go;
	public GoodIconSide		s1;
	public GoodIconSide		s2;

	private GoodControl		gc;

	// functions

	public void init(GoodControl gcon)
	{
		// setup links
		gc = gcon;
		
		// init gameo links
		go = gc.gob.transform.Find("icon").gameObject;

		// init two sides of icon
		s1.init(gc, "spr1", "mesh1");
		s2.init(gc, "spr2", "mesh2");
	}

	public void enable(bool on)
	{
		// setup seen or unseen
		if(gc.group == GoodGroup.Items)
		{
			s1.sr.enabled = on;
			s2.sr.enabled = on;
		}

		if(gc.group == GoodGroup.Gems)
		{
			s1.mr.enabled = on;
			s2.mr.enabled = on;
		}
	}

	// copy params from prefab good icon
	public void		customize(GoodIcon icon)
	{
		s1.copy(icon.s1);
		s2.copy(icon.s2);
		// Activation runs after the copy so that only the sprite child or only the mesh child
		// stays active for the group.
		s1.activate(gc.group);
		s2.activate(gc.group);
	}
};

[System.Serializable]
public class GoodIconSide
{
	public Transform		st;
	public SpriteRenderer	sr;

	public Transform		mt;
	public MeshRenderer		mr; 
	public MeshFilter		mf;
	
	public void init(GoodControl gc, string spriteNm, string meshNm)
	{
		// setup links
		st = gc.icon.go.transform.Find(spriteNm);
		mt = gc.icon.go.transform.Find(meshNm);
		sr = st.gameObject.GetComponent<SpriteRenderer>();
		mr = mt.gameObject.GetComponent<MeshRenderer>();
		mf = mt.gameObject.GetComponent<MeshFilter>();
	}

	// copy params from source
	public void copy(GoodIconSide side)
	{
		// copy sprite params
		st.localPosition = side.st.localPosition;
		st.localRotation = side.st.localRotation;
		st.localScale = side.st.localScale;
		sr.sprite = side.sr.sprite;

		// copy mesh params
		mt.localPosition = side.mt.localPosition;
		mt.localRotation = side.mt.localRotation;
		mt.localScale = side.mt.localScale;
		mr.material = side.mr.material;
		mf.mesh = side.mf.mesh;
	}

	// only what is need is on
	public void activate(GoodGroup group)
	{
		bool onItems = group == GoodGroup.Items;
		bool onGems = group == GoodGroup.Gems;
		// For a group that is neither Items nor Gems, both children are deactivated.
		st.gameObject.SetActive(onItems);
		mt.gameObject.SetActive(onGems);
	}
};

}
