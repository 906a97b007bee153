/*
 * Groups serializable containers of references to HUD sprites, objects, icons and borders with
 * small updaters that copy car state onto the HUD: health hearts, fuel and speed needles, a frame
 * counter and a raycaster. GuiMover slides HUD elements off and back in along animation curves.
 * GuiMover.init must run first, because it sets the static o that the Tween helpers and
 * updatePosition go through and it fills the tween array. start then arms tweens, and update moves
 * them each frame until none is active.
 */
using UnityEngine;

namespace TCar
{
    [System.Serializable]
	public class GuiSprites
	{
		public SpriteRenderer arrowLt;
		public SpriteRenderer arrowRt;
		public SpriteRenderer arrowUp;
		public SpriteRenderer arrowDn;

		public SpriteRenderer ringA;
		public SpriteRenderer ringN;
		public SpriteRenderer ringL;
		public SpriteRenderer ringR;
		public SpriteRenderer ringC;
		public SpriteRenderer ringD;
		public SpriteRenderer ringE;
		public SpriteRenderer ringT;
		public SpriteRenderer ringV;
		public SpriteRenderer ringLt;
		public SpriteRenderer ringRt;
		public SpriteRenderer ringUp;
		public SpriteRenderer ringDn;
		
		public Sprite spriteNone;
		public Sprite spriteHome;
		public Sprite spriteTree;
		public Sprite spriteBustop;
		public Sprite spriteGastat;
		public Sprite spriteSchool;
		public Sprite spriteCar;
		
		public Sprite spriteHomeGlow;
		public Sprite spriteTreeGlow;
		public Sprite spriteCarGlow;

		public Sprite spriteWheel;
	}

    [System.Serializable]
	public class GuiItems
	{
		// Menu
		public GameObject menu;		
		
		// Bonus
		public GameObject bonC;
		public GameObject bonD;
		public GameObject bonE;
		public GameObject bonN;
		public GameObject bonT;
		public GameObject bonV;
		public GameObject bonA;
		public GameObject bonL;
		public GameObject bonR;
		public GameObject bonP;
		public GameObject bon1;
		public GameObject bon2;
		public GameObject bon3;
		public GameObject bon4;
		
		// Header
		public GameObject rose;
		public GameObject heart;
		public GameObject score;
		public GameObject frames;
		
		
		// Footer
		public GameObject hand;
		
		public GameObject dialog;
	}

    [System.Serializable]
    public class GuiIcons
    {
        public GuiIcon center = new GuiIcon();
        public GuiDial dial = new GuiDial();

        public GuiIcon hand = new GuiIcon();

        public GuiIcon ghand = new GuiIcon();
        public GuiIcon gclear = new GuiIcon();
        public GuiIcon gkeep = new GuiIcon();
    }

    [System.Serializable]
	public class GuiBorders
	{
		public GameObject left;
		public GameObject right;
		public GameObject up;
		public GameObject down;
	}

    [System.Serializable]
	public class GuiIcon
	{
		public GameObject go;
		public SpriteRenderer sym;
		[HideInInspector]
		public Vector3 home;
	}

    [System.Serializable]
	public class GuiDial
	{
		public GameObject go;
		public GameObject ring1;
		public GameObject ring2;
		
		public SpriteRenderer sym1;
		public SpriteRenderer sym2;
		
		public GameObject symG1;
		public GameObject symG2;
		public SpriteRenderer filler;
		[HideInInspector]
		public Vector3 home;
	}

    /// <summary>
    /// Pairs two hearts: gear uses the fuller colour ramp and a sprite picked by value, while body
    /// keeps one sprite and only changes colour.
    /// </summary>
    [System.Serializable]
    public class GuiHealth
    {
        public GameObject go;
        public GuiHeart gear;
        public GuiHeart body;

        /// <summary>
        /// Gear is given grade set 1 and body grade set 2, the ids that GuiHeart.init and setSprite
        /// branch on.
        /// </summary>
        public void init()
        {
            gear.init(1);
            body.init(2);
        }

        /// <summary>
        /// Runs the sprite pass before the colour pass for both hearts, each fed from the car's
        /// CarHealth fields.
        /// </summary>
        public void updateToGui(CarControl cc)
        {
            CarHealth h = cc.health;

            gear.setSprite(h.gear, 1);
            body.setSprite(h.body, 2);

            gear.setColor(h.gear, h.gear.value);
            body.setColor(h.body, h.body.value);
        }
    }

    /// <summary>
    /// Shows one car health value as a heart sprite tinted along a ColorGrade, or as a white heart
    /// fading by alpha while flashing.
    /// </summary>
    [System.Serializable]
	public class GuiHeart
	{
        public SpriteRenderer heart;
        public Sprite[] hearts;
        public ColorGrade grade = new ColorGrade();

        /// <summary>
        /// Appends four colours to the grade for id 1 or 2; any other id adds none. It then shows
        /// the first sprite tinted at the top of the grade (1.0).
        /// </summary>
        public void init(int no)
        {
            if (no == 1)
            {
                grade.add(new Color(1.00f, 0.40f, 0.20f, 1f));
                grade.add(new Color(0.90f, 0.75f, 0.20f, 1f));
                grade.add(new Color(0.75f, 1.00f, 0.20f, 1f));
                grade.add(new Color(0.50f, 1.00f, 0.20f, 1f));
            }

            if (no == 2)
            {
                grade.add(new Color(1.00f, 0.75f, 0.75f, 1f));
                grade.add(new Color(0.90f, 0.90f, 0.75f, 1f));
                grade.add(new Color(0.75f, 1.00f, 0.75f, 1f));
                grade.add(new Color(0.90f, 1.00f, 0.90f, 1f));
            }

            heart.sprite = hearts[0];
            heart.color = grade.color(1.0f);
        }

        /// <summary>
        /// For id 1 the clamped value picks a frame counting down from full: value 1 gives index 0,
        /// value 0.5 gives (int)3.25 = 3, and value 0 gives 6, so hearts needs at least seven
        /// sprites. Id 2 always shows frame 0.
        /// </summary>
        public void setSprite(CarHeart ch, int no)
        {
            float value = Mathf.Clamp01(ch.value);

            if (no == 1) heart.sprite = hearts[(int)(6.5f*(1.0f-value))];
            if (no == 2) heart.sprite = hearts[0];
        }

        /// <summary>
        /// In the Flashy state the tint is white with the CarHeart alpha, so the heart blinks. In
        /// any other state the colour comes from the grade at the given value.
        /// </summary>
        public void setColor(CarHeart ch, float value)
        {
            bool isSteady = ch.state != CarHeart.State.Flashy;

            heart.color = Color.white;
            heart.color = isSteady ? grade.color(value) : new Color(1,1,1,ch.alpha);
        }
    }
    

    /// <summary>
    /// Turns the needle by fuel level and copies the pump's scale and colours from the car's tank
    /// onto the pump and needle renderers.
    /// </summary>
    [System.Serializable]
	public class GuiFuelometer
	{
		public GameObject go;
		public GameObject needle;
		
		public GameObject pumpGob;
        public SpriteRenderer pumpRender;
        public SpriteRenderer blendRender;
        public SpriteRenderer needleRender;
		
		public void updateToGui(CarControl cc)
		{
			// Angle is 130 minus 80 per unit of level: level 0 gives 130°, level 0.5 gives 90°,
			// level 1 gives 50°. Only z changes, so x and y keep their scene rotation.
			float f = cc.tank.fuel.level;
			Vector3 lea = needle.transform.localEulerAngles;
			needle.transform.localEulerAngles = new Vector3(lea.x, lea.y, 130.0f - f*80.0f);
			
			pumpGob.transform.localScale = cc.tank.pump.gscale;
			pumpRender.color = cc.tank.pump.gcolor;
			needleRender.color = cc.tank.pump.ncolor;
		}
	}

    [System.Serializable]
	public class GuiTachometer
	{
		public GameObject go;
		public GameObject needle;
		
		/// <summary>
		/// Needle angle falls 40° per unit of speed from 210°: speed 0 gives 210°, speed 3 gives
		/// 90°, speed 6 gives -30°. Abs makes reverse read like forward.
		/// </summary>
		public void updateInGui(CarControl ac)
		{
			float a = Mathf.Abs(ac.motion.fore.speed);
			float d = 210.0f - a/6.0f*240.0f;
			
			Vector3 lea = needle.transform.localEulerAngles;
			needle.transform.localEulerAngles = new Vector3(lea.x, lea.y, d);
		}
	}

    /// <summary>
    /// Counts updateText calls and, once more than a second has passed since the last reset, shows
    /// that count as the rate and starts a new interval.
    /// </summary>
    [System.Serializable]
	public class GuiFrames
	{		
		public TextMesh frequency;
		
		public float timeNow;
		public int count;
		
		/// <summary>
		/// Needs to run once before the first updateText so that timeNow holds a real start time.
		/// </summary>
		public void reset()
		{
			count = 0;
			timeNow = Timing.getTime();
		}
		
		public void updateText()
		{
			count++;
			
			var t = Timing.getTime();
			var dt = t - timeNow;
			
			// A clock that has gone backwards restarts the interval without showing a count.
			if (dt < 0) reset();
			
			if (dt > 1.0f)
			{
				frequency.text = count.ToString();
				reset();
			}
		}
	}

    /// <summary>
    /// Keeps the last raycast result in fields so that several readers can share one cast; hit says
    /// whether c came from a real hit.
    /// </summary>
    [System.Serializable]
    public class GuiRaycaster
    {
        public RaycastHit rayhit;
        public bool hit;
        public Collider c;
        

        public void cast(Ray ray, float distance, int layerMask)
        {
            hit = Physics.Raycast(ray, out rayhit, distance, layerMask);           
            c = rayhit.collider;
        }

        public void cast(Ray ray, float distance)
        {
            hit = Physics.Raycast(ray, out rayhit, distance);            
            c = rayhit.collider;
        }        
    }

    [System.Serializable]
    public class GuiMover
    {
        /// <summary>
        /// Each name up to Count indexes one slot of the tweens array; Count is the array length,
        /// so a new element must be added before Count.
        /// </summary>
        public enum Tweens { Tacho, Fuelo, Footer1, Footer2, Slide1, Slide2, 
            BonC, BonD, BonE, BonN, BonT, BonV, BonA, BonL, BonR, Rose, 
            Menu, Header, Score, Frames, Heart, Hand, Dialog, BonP, Bon1, Bon2, Bon3, Bon4, Count };

        /// <summary>
        /// Set by start and by every tween still moving; update clears it, so a frame with no
        /// active tween stops all updates until the next start.
        /// </summary>
        public int lives;
        public float speed;
        public AnimationCurve curve1;
        public AnimationCurve curve2;

        /// <summary>
        /// Bounds for the random start time of each tween, so elements begin at staggered points
        /// along the curve.
        /// </summary>
        [Range(-1.0f, 0.0f)]
        public float timeMin = -0.6f;
        [Range(0.0f, 0.5f)]
        public float timeMax = 0.1f;

        /// <summary>
        /// Moves one GameObject from its saved home along curve1 or curve2. The action field is 0
        /// when idle and 1 while running.
        /// </summary>
        public class Tween
        {
            public float time;
            public Vector3 home;
            public GameObject go;
            public int action;
            public int side;
            public float amp;
            public Vector2 scale;
            public bool relocate;

            GuiMover gm;

            /// <summary>
            /// Static helpers reach tweens through GuiMover.o, so they fail until GuiMover.init has
            /// set it.
            /// </summary>
            public static void init(Tweens tween, GuiMover gm, GameObject go)
            {                
                o.tweens[(int)tween].init(gm, go);
            }
            public void init(GuiMover gm, GameObject go)
            {
                this.gm = gm;
                this.go = go;
                relocate = true;
            }

            

            public static void start(Tweens tween, TweenSet ts, float amp)
            {                
                o.tweens[(int)tween].start(ts.side, amp, ts.times, ts.scale);
            }
            
            /// <summary>
            /// From idle it picks a random start time, takes the scale and may save home. On a
            /// running tween only side and amplitude change, so the motion continues from its
            /// current time.
            /// </summary>
            public void start(int side, float amp, Vector2 times, Vector2 scale)
            {
                if (action == 0)
                {
                    action = 1;
                    time = Random.Range(times.x, times.y);
                    this.scale = scale;
                    saveHome();
                }

                this.side = side;
                this.amp = amp;
            }

            /// <summary>
            /// Offset is (eval - 1) * amp along scale, so the element sits at home where the curve
            /// reaches 1. For example, eval 0 with amp 2.6 and scale (0,1) puts it 2.6 below home.
            /// The end check comes before the time step, so the last position is taken at time ≥ 1.
            /// The tween then goes idle and flips side. The o.lives++ line keeps GuiMover.update
            /// running next frame.
            /// </summary>
            public void updatePosition()
            {
                if (action > 0)
                {
                    float eval = side > 0 ? gm.curve1.Evaluate(time) : gm.curve2.Evaluate(time);
                    setPosition((eval-1.0f) * amp);
                    
                    if (time >= 1.0f)
                    {
                        action = 0;
                        side = -side;
                    }
                    
                    time += gm.speed * Timing.dtime;

                    o.lives++;
                }
            }

            void setPosition(float pos)
            {
                go.transform.localPosition = home + new Vector3(pos*scale.x, pos*scale.y, 0.0f);
            }

            /// <summary>
            /// Captures the position only on the first start after relocate is set, so later starts
            /// return to the same home rather than to a displaced spot.
            /// </summary>
            public void saveHome()
            {
                if (relocate)
                {
                    relocate = false;
                    home = go.transform.localPosition;
                }
            }
        }

        /// <summary>
        /// Holds the shared start settings for a group of tweens; the amp stored here is not read,
        /// because each start call passes its own.
        /// </summary>
        public class TweenSet
        {
            public int side;
            public float amp;
            public Vector2 times;
            public Vector2 scale;

            public TweenSet(int side, float amp, Vector2 times, Vector2 scale)
            {
                this.side = side;
                this.amp = amp;
                this.times = times;
                this.scale = scale;
            }
        }

        Tween[] tweens = new Tween[(int)Tweens.Count];
        public static GuiMover o;

        /// <summary>
        /// Must run after the HUD parts, GuiText.lines and CarsControl.o exist, since it reads
        /// their objects. Every tween slot is created before any is bound, so slots left unbound
        /// stay idle without null errors.
        /// </summary>
        public void init(GuiControl gc)
        {
            o = this;
            lives = 0;
            speed = 1.25f;

            for(int i=0; i<(int)Tweens.Count; i++)
            {                
                tweens[i] = new Tween();
            }

            Tween.init(Tweens.Tacho, this, gc.tachometer.go);
            Tween.init(Tweens.Fuelo, this, gc.fuelometer.go);
            Tween.init(Tweens.Footer1, this, GuiText.lines[2].go);
            Tween.init(Tweens.Footer2, this, GuiText.lines[3].go);
            Tween.init(Tweens.Slide1, this, CarsControl.o.steering.slides.ss1.box.go);
            Tween.init(Tweens.Slide2, this, CarsControl.o.steering.slides.ss2.box.go);

            Tween.init(Tweens.Menu, this, gc.items.menu);
            Tween.init(Tweens.BonC, this, gc.items.bonC);
            Tween.init(Tweens.BonN, this, gc.items.bonN);
            Tween.init(Tweens.BonA, this, gc.items.bonA);
            Tween.init(Tweens.BonD, this, gc.items.bonD);
            Tween.init(Tweens.BonT, this, gc.items.bonT);
            Tween.init(Tweens.BonL, this, gc.items.bonL);
            Tween.init(Tweens.BonE, this, gc.items.bonE);
            Tween.init(Tweens.BonV, this, gc.items.bonV);
            Tween.init(Tweens.BonR, this, gc.items.bonR);
            Tween.init(Tweens.BonP, this, gc.items.bonP);
            Tween.init(Tweens.Bon1, this, gc.items.bon1);
            Tween.init(Tweens.Bon2, this, gc.items.bon2);
            Tween.init(Tweens.Bon3, this, gc.items.bon3);
            Tween.init(Tweens.Bon4, this, gc.items.bon4);
            Tween.init(Tweens.Rose, this, gc.items.rose);
            Tween.init(Tweens.Frames, this, gc.items.frames);

            Tween.init(Tweens.Header, this, GuiText.lines[0].go);
            Tween.init(Tweens.Score, this, gc.items.score);
            Tween.init(Tweens.Heart, this, gc.items.heart);
            Tween.init(Tweens.Hand, this, gc.items.hand);
            Tween.init(Tweens.Dialog, this, gc.items.dialog);            
        }

        /// <summary>
        /// Both directions are negated, so a positive argument makes side negative and selects
        /// curve2. A zero direction skips its group: controls and side items for the first, the
        /// bonus row and header for the second. lives is raised even when both are zero.
        /// </summary>
        public void start(int controlsDirection, int uppersDirection)
        {
            int cd = -controlsDirection;
            int ud = -uppersDirection;

            Vector2 times4 = new Vector2(timeMin, timeMax);

            // Scales set the slide axis: dn moves along +y, up along -y, rt along +x and lt along
            // -x, each multiplied by the tween's amplitude and curve offset.
            TweenSet dn = new TweenSet(cd, 0, times4, new Vector2(0,1));
            TweenSet rt = new TweenSet(cd, 0, times4, new Vector2(1,0));
            TweenSet lt = new TweenSet(cd, 0, times4, new Vector2(-1,0));
            TweenSet up = new TweenSet(cd, 0, times4, new Vector2(0,-1));

            TweenSet ps4 = new TweenSet(ud, 0, times4, new Vector2(0,-1));

            lives++;

            if (cd != 0)
            {
                Tween.start(Tweens.Tacho, dn, 2.6f);
                Tween.start(Tweens.Footer1, dn, 0.65f);
                Tween.start(Tweens.Slide1, dn, 3.2f);

                Tween.start(Tweens.Fuelo, dn, 1.6f);
                Tween.start(Tweens.Footer2, dn, 0.65f);
                Tween.start(Tweens.Slide2, dn, 3.8f);

                Tween.start(Tweens.Menu, rt, 1.4f);

                Tween.start(Tweens.BonN, lt, 2.5f);
                Tween.start(Tweens.BonA, lt, 1.4f);
                Tween.start(Tweens.BonC, rt, 1.4f);

                Tween.start(Tweens.BonT, lt, 2.5f);
                Tween.start(Tweens.BonL, lt, 1.4f);
                Tween.start(Tweens.BonD, rt, 1.4f);

                Tween.start(Tweens.BonV, lt, 2.5f);
                Tween.start(Tweens.BonR, lt, 1.4f);
                Tween.start(Tweens.BonE, rt, 1.4f);

                Tween.start(Tweens.Frames, lt, 2.5f);
                Tween.start(Tweens.Rose, lt, 1.4f);
                Tween.start(Tweens.Score, lt, 3.0f);

				Tween.start(Tweens.Heart, up, 1.4f);
                Tween.start(Tweens.Hand, up, 1.4f);
                Tween.start(Tweens.Dialog, up, 1.4f);
            }
            
            if (ud != 0)
            {
                Tween.start(Tweens.BonP, ps4, 1.03f);
                Tween.start(Tweens.Bon1, ps4, 1.03f);
                Tween.start(Tweens.Bon2, ps4, 1.03f);
                Tween.start(Tweens.Bon3, ps4, 1.03f);
                Tween.start(Tweens.Bon4, ps4, 1.03f);
                Tween.start(Tweens.Header, ps4, 1.03f);
            }
        }

        /// <summary>
        /// Calls updatePosition on all slots while anything is active; idle tweens return at once.
        /// </summary>
        public void update()
        {
            if (lives > 0)
            {
                lives = 0;

                for (int i = 0; i < (int)Tweens.Count; i++)
                {
                    tweens[i].updatePosition();
                }
            }
        }

        /// <summary>
        /// Marks the four control tweens to recapture home at their next start from idle, so their
        /// slides are based on where those controls now stand.
        /// </summary>
        public void saveControlsHome()
        {
            tweens[(int)Tweens.Slide1].relocate = true;
            tweens[(int)Tweens.Slide2].relocate = true;
            tweens[(int)Tweens.Fuelo].relocate = true;
            tweens[(int)Tweens.Tacho].relocate = true;
        }
    }
}
