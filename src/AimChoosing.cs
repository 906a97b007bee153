/*
 * Lets the player pick an aim target by dragging a hand icon onto markers (gismos), one for each
 * child under the Gismos node, and hands the choice to ObjectMaster. setHandEvent only latches
 * one-shot flags in AimChooseEvents. applyEvents later consumes those flags to show text, play
 * sounds, toggle icons and gismos, select or lock, and repaint. updateFrame steps the hand through
 * Off, Picked, Dragging and Dropped. While the hand is dragging, it moves every live gismo over
 * its object, or onto a border path when the object is off screen. inload must run first, since it
 * builds the hand, transforms and gismos that every other method uses.
 */
using UnityEngine;

using Random=UnityEngine.Random;

namespace TCar
{
  [System.Serializable]
  public class AimChoosing
  {
    public Camera         mainCam;

    public Transform      chooseT;
    public Transform      iconsT;
    public Transform      gismosT;
    public AimGismo[]     gismos;

    [HideInInspector]
    public StateMaker<AimHand>  hand;
               /// <summary>
               /// Frame time cached by updateGismoTransforms; updateTransformF uses it to spin the
               /// ring of the focused off-screen gismo.
               /// </summary>
               float            dtime;

    /// <summary>
    /// Read from the GUI icons in inload; gismoClear serves as the focus used after a reset, a pick
    /// or a drop.
    /// </summary>
    public     GismoInfo        gismoKeep;
    public     GismoInfo        gismoClear;

    public AimPath              path = new AimPath();

    public AimChooseEvents      eves = new AimChooseEvents();

    [HideInInspector]
    public AimScreen            screen = new AimScreen();
    //-----------------------------------


    public void
    inload(GameObject guiGo,GuiControl gc,string pathChoosing)
    {
      hand = new StateMaker<AimHand>();
      mainCam = gc.mainCamera;
      dtime = 0f;

      gismoKeep = gc.icons.gkeep.go.GetComponent<GismoInfo>();
      gismoClear = gc.icons.gclear.go.GetComponent<GismoInfo>();

      // Icons and Gismos must be children of the node at pathChoosing; if Find returns null, the
      // SetActive calls below throw.
      chooseT = guiGo.transform.Find(pathChoosing);
      iconsT  = guiGo.transform.Find(pathChoosing+"/Icons");
      gismosT = guiGo.transform.Find(pathChoosing+"/Gismos");

      // The root stays active while icons and gismos start hidden; activateObjects later toggles
      // only these two children.
      chooseT.gameObject.SetActive(true);
      iconsT.gameObject.SetActive(false);
      gismosT.gameObject.SetActive(false);

      // Each child under Gismos becomes one AimGismo whose id is its child index, so a gismo id is
      // also its index into gismos.
      gismos = new AimGismo[gismosT.childCount];

      for(int ig=0;ig<gismosT.childCount;ig++)
      {
        gismos[ig] = new AimGismo
        (ig,gismosT.GetChild(ig).GetComponent<GismoInfo>());
        gismos[ig].gob.SetActive(false);
      }
    }//inload


    public void
    reset()
    {
      path.reset();
      // Insets of 0.5 place off-screen gismos on the border, and 0.6 sets how far inward a focused
      // gismo's symbols shift.
      screen.reset(0.5f,0.6f);
      hand.setState(AimHand.Off);

      eves.clear(gismoClear);
      updateGismosVisuals(gismoClear);
    }


    public void
    setHandEvent(HandEvent he,GismoInfo gi)
    {
      // On a Pick, eves.clear then overwrites giNow with gismoClear and both ids with -2. As a
      // result, the first Drag after a pick differs from gidLast and raises enter or leave rather
      // than handDrag, unless a gismo has id -2.
      eves.giNow = gi;
      eves.gidNow = gi.id;

      if( he == HandEvent.Pick )
      { 
        eves.clear(gismoClear);
        eves.set(eves.handPick);
      }
      if( he == HandEvent.Drag )
      {
        // A drag that stays on the gismo from the last applied event is a plain drag. A change of
        // gismo counts as entering when the new one is ThisCar and as leaving otherwise.
        if( gi.id==eves.gidLast )
        {
          eves.set(eves.handDrag);
        }else{
          if( gi.gtype==GismoType.ThisCar )
          {
            eves.set(eves.gismoEnter);
          }else{
            eves.set(eves.gismoLeave);
          }
        }
      }
      if( he == HandEvent.Drop )
      {
        eves.set(eves.handDrop);
      }
    }//setHandEvent


    public void
    applyEvents()
    {
      // gi is captured before the last-values update; a drop later swaps it to gismoClear, so the
      // enter and leave checks and the repaint then see gismoClear.
      GismoInfo gi = eves.giNow;
      eves.updateGiLast(); // set giLast to giNow
      eves.updateGidLast();  // set gidLast to gidNow

      // Repaint switches: icons are re-placed only after a pick, while gismos and shells repaint
      // unless a plain drag stays on a ThisCar gismo.
      int iconA = 0;
      int gismoA = 1;
      int shellA = 1;

      // use() reads and lowers its flag, so each latched event is handled once.
      if( eves.use(eves.handPick) )
      {
        GuiText.pop(GuiText.Pos.Head,2f,"Drag & Drop Hand to select a Target");
        Sounds.play(Sound.FxPickUp10);
        activateObjects(1);
        hand.setState(AimHand.Picked);
        iconA = 1;
      }


      if( eves.use(eves.handDrag) )
      {
        if( gi.gtype==GismoType.ThisCar )
        {
          gismoA = 0; // Not repaint gismo
          shellA = 0; // Not repaint shell
        }
      }


      // The gismo type under the hand decides the outcome: Clear selects it and unlocks, Keep only
      // plays a sound, and ThisCar selects it and locks. After any drop, icons and gismos hide and
      // the hand becomes Dropped, which updateFrame turns Off on its next call.
      if( eves.use(eves.handDrop) )
      {
        if( gi.gtype==GismoType.Clear )
        {
          Debug.Log("Hand dropped on Screen >> Clearing selection");
          ObjectMaster.selectAimGi(gi);
          ObjectMaster.lockOff();
        }
        if( gi.gtype==GismoType.Keep )
        {
          Debug.Log("Hand dropped on 'Home' >> Keeping selection");
          Sounds.play(Sound.FxDropDown12);
        }
        if( gi.gtype==GismoType.ThisCar )
        {
          Debug.Log
          ("Hand dropped on Gismo "
          + gi.id + " >> Selected " + gi.oi.label);
          ObjectMaster.selectAimGi(gi);
          ObjectMaster.lockOn(1);
        }

        activateObjects(0);
        hand.setState(AimHand.Dropped);
        gi = gismoClear;
      }//handDrop
      // use() comes first in the &&, so the enter and leave flags are consumed even when the type
      // test fails.
      if( eves.use(eves.gismoEnter) &&
      gi.gtype==GismoType.ThisCar )
      {
        // Shows Own Car for the player's car, otherwise the object's label.
        string ot = CarMaster.isMyCar(gi.oi) ? "Own Car" : gi.oi.label;
        GuiText.pop(GuiText.Pos.Head, 60f,
        "Select "+ot+" ?");
        Sounds.play(Sound.FxSelectGismo10);
      }
      if( eves.use(eves.gismoLeave) &&
      gi.gtype==GismoType.Clear )
      {
        GuiText.pop(GuiText.Pos.Head,0f,string.Empty);
      }

      if(iconA>0) updateGismoTransforms();
      if(gismoA>0) updateGismosVisuals(gi);
      if(shellA>0) updateShellsVisuals(gi);
    }//applyEvents


    /// <summary>
    /// Any a above 0 shows both icons and gismos; 0 hides both.
    /// </summary>
    void
    activateObjects(int a) // pass 0 or 1
    {
      activateIcons(a);
      activateGismos(a);
    }//activateObjects


    void
    updateGismosVisuals(GismoInfo gi)
    {
      // Only live gismos are touched; a gismo is focused when its array index equals gi.id.
      for(int ig=0;ig<gismos.Length;ig++)
      {
        AimGismo ag = gismos[ig];
        if(ag.alive)
        {
          bool focused = ig==gi.id;
          bool hidden = !ag.seen;
          bool me = ag.ownCar;
          Color color1 = ag.info.oi.ocolor1;
          Color color2 = ag.info.oi.ocolor2;

          // Example with color2 (0.5,0.4,0.2): a focused first symbol becomes (0.6,0.48,0.24), an
          // unfocused one stays (0.5,0.4,0.2), both opaque.
          ag.sym1R.color= focused?
          new Color(color2.r*1.2f,color2.g*1.2f,color2.b*1.2f,1f):
          new Color(color2.r,color2.g,color2.b,1f);

          ag.sym2R.color= focused?
          new Color(0f,0f,0f,1f):
          new Color(color1.r*0.25f,color1.g*0.25f,color1.b*0.25f,0.6f);

          ag.ringR.color =  new Color(color2.r,color2.g,color2.b,1f);

          ag.arrowR.color = focused?
          new Color(1f,1f,1f,0.8f):
          new Color(color2.r,color2.g,color2.b,0.6f);

          // On-screen gismos show both symbols and, only when focused, the ring; off-screen ones
          // show the arrow instead, except for the player's own car.
          ag.sym1R.enabled = !hidden;
          ag.sym2R.enabled = !hidden;
          ag.ringR.enabled = !hidden & focused;
          ag.arrowR.enabled = hidden & !me;

          // The sphere collider stays on for every live gismo, the capsule only where the arrow
          // shows.
          ag.sphereCol.enabled = true;
          ag.capsuleCol.enabled = hidden & !me;
        }
      }
    }//updateGismosVisuals


    void
    updateShellsVisuals(GismoInfo gi)
    {
      // activ turns true only if some shell matches. Shells of gi's shell type follow, align to
      // and show on gi's object, and all others are detached and hidden. So a gi with a null
      // object or ShellType.None hides every shell.
      ShellMaster.activ = false;

      ShellType st = gi.oi!=null? gi.oi.shtype : ShellType.None;
      bool hasSt = st!=ShellType.None;

      for(int i=0;i<ShellMaster.shells.Count;i++)
      {
        ShellInfo si = ShellMaster.shells[i];
        bool same = si.type==st;

        if( hasSt==true && same==true )
        {
          si.setTarget(gi.oi.gob);
          si.alignTarget();
          si.gob.SetActive(true);
          ShellMaster.activ = true;
        }else{
          si.setTarget(null);
          si.gob.SetActive(false);
        }
      }
    }//updateShellsVisuals


    public void
    updateFrame()
    {
      // ah is read once, so a Picked hand becomes Dragging on this call but its dragging work
      // starts on the next; Picked and Dropped each last one call.
      AimHand ah = hand.state;
      if(ah==AimHand.Off) return;

      if(ah==AimHand.Picked)     hand.setState(AimHand.Dragging);
      if(ah==AimHand.Dragging)
      {
        checkExternalEvents();
        updateGismoTransforms();
      }
      if(ah==AimHand.Dropped)    hand.setState(AimHand.Off);
    }//updateFrame


    public void
    activateIcons(int a)
    {
      bool yes = a>0;
      iconsT.gameObject.SetActive(yes);
    }//activateIcons


    public void
    activateGismos(int a)
    {
      bool yes = a>0;
      gismosT.gameObject.SetActive(yes);
      for(int i=0;i<gismos.Length;i++)
      {
        AimGismo g = gismos[i];
        bool      b = g.info.oi==null? false : g.info.oi.selectable;
        g.ownCar  = CarMaster.isMyCar(g.info.oi);
        g.alive = yes&b;
        g.activate(g.alive);
      }
    }//activateGismos


    public void
    updateGismoTransforms()
    {
      dtime = Timing.dtime;
      for(int i=0;i<gismos.Length;i++)
      {
        updateGismoTransform(gismos[i]);
      }
    }//updateGismoTransforms


    public void
    updateGismoTransform(AimGismo ag)
    {
      // Only live gismos move; being alive implies a non-null object, which updateTransformP
      // dereferences.
      if(ag.alive)
      {
        Vector3 uvCen = Vector3.zero;
        float   rCen = 0f;
        Vector3 uvTop = Vector3.zero;
        float   rTop = 0f;
        // The center point decides visibility and the off-screen direction, while the top point
        // places on-screen gismos and sets their size.
        ag.updateTransformP(mainCam,ag.offsetCen,out uvCen,out rCen);
        ag.updateTransformP(mainCam,ag.offsetTop,out uvTop,out rTop);

        // A gismo is seen when its center lies in front of the camera and within 0.48 of the
        // viewport middle on both axes, slightly inside the 0.5 edge. Example: uvCen (0.3,0.5,5)
        // fails on y and goes to the border path.
        ag.seen = Mathf.Abs(uvCen.x) <= 0.48f
        &&        Mathf.Abs(uvCen.y) <= 0.48f
        &&        uvCen.z > 0f;
        if(ag.seen)
        {
          // Viewport offsets scale to local units by height 10 and width 10 times the aspect
          // ratio; at 16:9, an x of 0.25 maps to about 4.44.
          ag.setPos(uvTop.x*screen.sx,uvTop.y*screen.sy);
          ag.setRange(rTop);
        }else{
          // Off screen, the direction from the middle is normalized, bent onto the path and placed
          // by updateTransformF, with the gismo under the hand as the focused one.
          Vector3 s = new Vector3(uvCen.x,uvCen.y,0f).normalized;
          Vector3 v = path.getVector(s);
          ag.setRange(rCen);
          ag.updateTransformF(screen,v
          ,eves.giNow.id==ag.info.id,dtime);
        }
        ag.applyValues();
      }
    }//updateGismoTransform


    public bool
    isActive()
    {
      return hand.state!=AimHand.Off;
    }//isActive


    void
    checkExternalEvents()
    {

    }
  }//AimChoosing


  /// <summary>
  /// One-shot event latches indexed by the five int fields, plus the current and last gismo, used
  /// to detect a change of gismo during a drag.
  /// </summary>
  [System.Serializable]
  public class AimChooseEvents
  {
    public GismoInfo   giNow;
    public GismoInfo   giLast;
    public int         gidNow;
    public int         gidLast;
    public int         cidNow;
    public int         cidLast;

    public int handPick  = 0;
    public int gismoEnter  = 1;
    public int     handDrag = 2;
    public int gismoLeave = 3;
    public int handDrop  = 4;

    /// <summary>
    /// One flag per event index 0 to 4; set raises a flag and use reads and lowers it.
    /// </summary>
    bool[] seves = new bool[5];
    //-----------------------------------


    public void
    clear(GismoInfo gi)
    {
      giNow = gi;
      giLast = gi;
      // Ids reset to -2 and the cid pair to -1, and both giNow and giLast become the given info.
      gidNow = -2;
      gidLast = -2;
      cidNow = -1;
      cidLast = -1;
      for(int i=0;i<seves.Length;i++) seves[i] = false;
    }//clear


    public void
    set(int i)
    {
      seves[i] = true;
    }//set


    public bool
    use(int i) // Did it happen?
    {
      // Read-and-clear: a second call before the next set returns false.
      bool yes = seves[i];
      seves[i] = false;
      return yes;
    }//use


    public void updateGidLast()
    {
      gidLast = gidNow;
    }//updateGidLast


    public void updateGiLast()
    {
      giLast = giNow;
    }//updateGiLast
  }//AimChooseEvents



  /// <summary>
  /// Runtime state of one marker: visibility flags, cached child renderers and colliders, and the
  /// position, scale and ring rotation that applyValues writes out.
  /// </summary>
  [System.Serializable]
  public class AimGismo
  {
    public bool           alive;
    public bool           seen;
    public bool           ownCar;

    public GismoInfo          info;
    public GameObject         gob;
    public GameObject         sym1Go;
    public GameObject         sym2Go;
    public GameObject         ringGo;
    public GameObject         arrowGo;
    public SpriteRenderer     sym1R;
    public SpriteRenderer     sym2R;
    public SpriteRenderer     ringR;
    public SpriteRenderer     arrowR;

    public Vector3        spos;
    public Vector3        offsetCen;
    public Vector3        offsetTop;
    public float          range;
    public float          scale;
    public float          rota;

    public SphereCollider     sphereCol;   // Always On
    public CapsuleCollider    capsuleCol;  // Only if Off-Screen
    //-----------------------------------


    public
    AimGismo(int id,GismoInfo info)
    {
      init(id,info);
      reset();
    }//AimGismo


    void
    init(int id,GismoInfo info)
    {
      // Expects children named sym1, sym2, ring and arrow, each with a SpriteRenderer; init also
      // writes the index into info.id, which focus tests compare against.
      gob = info.gameObject;
      sym1Go = gob.transform.Find("sym1").gameObject;
      sym1R = sym1Go.GetComponent<SpriteRenderer>();
      sym2Go = gob.transform.Find("sym2").gameObject;
      sym2R = sym2Go.GetComponent<SpriteRenderer>();
      ringGo = gob.transform.Find("ring").gameObject;
      ringR = ringGo.GetComponent<SpriteRenderer>();
      arrowGo = gob.transform.Find("arrow").gameObject;
      arrowR = arrowGo.GetComponent<SpriteRenderer>();

      sphereCol = gob.GetComponent<SphereCollider>();
      capsuleCol = gob.GetComponent<CapsuleCollider>();

      this.info = info;
      this.info.id = id;
    }//init


    void
    reset()
    {
      range = 1f;
      scale = 0.5f;
      rota = 0f;
      seen = false;
      ownCar = false;
      spos = Vector3.zero;
      offsetCen = Vector3.zero;
      offsetTop = Vector3.zero;
    }//reset


    public void
    activate(bool s)
    {
      alive = s;
      gob.SetActive(s);
      // Offsets are recomputed on each activation, so the object's current heights apply.
      if(s) updateOffsets();
    }//activate


    void
    updateOffsets()
    {
      // heights.x gives the center height and heights.z the top height; with no object, both
      // offsets are zero.
      float ah=info.oi==null? 0f : info.oi.heights.x;
      float th=info.oi==null? 0f : info.oi.heights.z;
      offsetCen = new Vector3(0f,ah,0f);
      offsetTop = new Vector3(0f,th,0f);
    }//updateOffsets


    public void
    setPos(float x,float y)
    {
      // Every placed gismo gets a local depth of 5.
      spos = new Vector3(x,y,5f);
    }//setPos


    public void
    setRange(float r)
    {
      range = r;
      // Size shrinks with distance along an arctangent curve centered at r 5 and is clamped to
      // 0.4..2. For example, r 0 gives 2.99, clamped to 2; r 5 gives 1.8; and r 20 gives about
      // 0.36, clamped to 0.4.
      scale = Mathf.Atan(-r*0.5f+2.5f)+1.8f;
      scale = Mathf.Clamp(scale,0.4f,2f);
    }//setRange


    public void
    setScale(float s)
    {
      scale = s;
    }//setScale


    public void
    moveAngle(float da)
    {
      rota += da;
    }//moveAngle


    public void
    applyValues()
    {
      gob.transform.localPosition = spos;
      gob.transform.localScale = new Vector3(scale,scale,1f);
      // rota is used as degrees here.
      ringGo.transform.localEulerAngles = new Vector3(0f,0f,rota);
    }//applyValues


    public void
    updateTransformP(Camera mainCam,Vector3 offset
    ,out Vector3 v2,out float r2)
    {
      Vector3 p1w = info.oi.gob.transform.position+offset;
      Vector3 pdel = mainCam.transform.position-p1w;
      Vector3 p2v = mainCam.WorldToViewportPoint(p1w);
      // Offsets are measured from the viewport middle. Multiplying by the sign of depth flips x
      // and y for points behind the camera, so the direction still leads toward the object. r2 is
      // the camera-to-point distance.
      v2.x = (p2v.x-0.5f)*Mathf.Sign(p2v.z);
      v2.y = (p2v.y-0.5f)*Mathf.Sign(p2v.z);
      v2.z = p2v.z;
      r2 = pdel.magnitude;
    }//updateTransformP


    public void
    updateTransformF(AimScreen screen,Vector3 pos,bool focused,float dt)
    {
      // focused is the 'eves.giNow.id==ag.info.id' of Choosing component
      Vector3 p1 = new Vector3(pos.x*screen.rx1,pos.y*screen.ry1,0f);
      // p1 lies on the border at inset1 and p2 at inset2. With reset's 0.5 and 0.6, p2 sits nearer
      // the middle, and a focused gismo shifts its symbols inward by that difference.
      Vector3 p2 = new Vector3(pos.x*screen.rx2,pos.y*screen.ry2,0f);
      Vector3 pdel = focused? p2 - p1 : Vector3.zero;
      setPos(p1.x,p1.y);
      setScale(focused?0.8f:0.6f);
      // A focused ring turns 120 degrees per second of dt, and the sorting orders 4 and 3 against
      // 2 and 1 draw focused symbols above the others.
      moveAngle(focused?-dt*120f:0f);
      sym1Go.transform.localPosition = pdel;
      sym2Go.transform.localPosition = pdel;
      sym1R.sortingOrder = focused? 4:2;
      sym2R.sortingOrder = focused? 3:1;
    }//updateTransformF
  }//AimGismo
}
