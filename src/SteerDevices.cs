/*
 * Two touch steering controls that write into a car's actions. SteerSlide is a box with a pivot
 * and a knob. A touch moves it through Off, Grab, Hold and back to Off, the box can recentre on
 * the touch or be dragged along, the knob stays inside the box, and the knob-to-pivot offset
 * becomes turn input or a speed target. SteerWheel shows a virtual wheel near the touch after a
 * delay and measures the joystick vector against the car's on-screen sideways direction to turn;
 * with one finger its length also sets speed. Both controls leave speedAim and speedSet for their
 * caller.
 */
using UnityEngine;

namespace TCar
{
  /******************************************************************************/
  [System.Serializable]
  public class SteerSlide
  {
    public int              id;
    public bool             activ;
    public SteerAxis        ax;
    public SteerAxis        ay;
    public SteerRect        box;
    public SteerIcon        pivo;
    public SteerIcon        knob;
    public SteerHand        hand;
    public float            speedAim;
    public bool             speedSet;
    /// <summary>
    /// Gives screen-to-GUI conversion and the shared slide settings that decide whether boxes
    /// recentre, drag or reset.
    /// </summary>
    private CarSteering     cs;
    /**************************************/
    public SteerSlide()
    {
    }
    /**************************************/
    public void init(CarSteering cs, int id, float boxRadX, float boxRadY, string pathGo)
    {
      this.cs       = cs;
      this.id       = id;
      activ         = false;
      setState(SteerHand.Off);
      box.go        = GameObject.Find(pathGo);
      box.rad       = new Vector2(boxRadX, boxRadY);
      // When the path finds nothing, the pivot, knob, axes and original position stay unset.
      if (box.go != null)
      {
        pivo.go     = box.go.transform.Find("Pivo").gameObject;
        knob.go     = box.go.transform.Find("Knob").gameObject;
        box.org     = box.go.transform.position;
        // Pivot offset from the box centre, taken from the scene layout; enter and leave use it to
        // place the pivot relative to the box.
        pivo.ofs    = pivo.go.transform.position - box.go.transform.position;
        ax.init(box.go, "Ax");
        ay.init(box.go, "Ay");
      }
    }
    /**************************************/
    public void setActive(bool act)
    {
      activ = act;
      box.go.SetActive(act);
    }
    /**************************************/
    public void clearAxes()
    {
      ax.clear();
      ay.clear();
      setState(SteerHand.Off);
    }
    /**************************************/
    public void connectAxes(SteerLink lx, SteerLink ly)
    {
      ax.link = lx;
      // An axis linked to None is switched off and its marker hidden, so it neither clamps the
      // knob nor produces actions.
      ax.on = lx != SteerLink.None;
      ax.go.SetActive(lx != SteerLink.None);
      ay.link = ly;
      ay.on = ly != SteerLink.None;
      ay.go.SetActive(ly != SteerLink.None);
    }
    /**************************************/
    public void updateState(CarControl cc, CarActions ca, CarActions.TouchInput sbox, CarActions.TouchInput snav)
    {
      if (hand == SteerHand.Off)
      {
        // A touch on the box switches to Grab, and the next call positions the box, so a grab
        // takes effect one frame later.
        if (sbox.down > 0)
        {
          setState(SteerHand.Grab);
        }
      }
      else if ((hand == SteerHand.Grab))
      {
        Vector3 stouch  = sbox.spos;
        onEnter(stouch);
        setState(SteerHand.Hold);
      }
      else if ((hand == SteerHand.Hold))
      {
        // While holding, the box touch is preferred, but the slide keeps following a nav touch, so
        // a finger can drift off the box without letting go.
        Vector3 stouch  = sbox.hold > 0 ? sbox.spos : snav.spos;
        if (sbox.hold + snav.hold > 0)
        {
          onStay(stouch);
        }
        else
        {
          onLeave(stouch);
          setState(SteerHand.Off);
        }
      }
    }
    /**************************************/
    public void onEnter(Vector3 spos)
    { 
      Vector3 posVal = cs.toGuiPos(spos);
      centerArea(posVal - pivo.ofs, posVal);
    }
    /**************************************/
    public void onStay(Vector3 spos)
    {
      Vector3 posVal = cs.toGuiPos(spos);
      dragArea(posVal);
      centerKnob(posVal);
    }
    /**************************************/
    public void onLeave(Vector3 spos)
    {
      // On release the box goes back to its original place if resetBoxes is set, otherwise it
      // stays put; the pivot and knob snap to their rest offset.
      Vector3 posVal = cs.slides.resetBoxes ? box.org : box.go.transform.position;
      centerArea(posVal, posVal + pivo.ofs);
      centerKnob(posVal + pivo.ofs);
    }
    /**************************************/
    private void dragArea(Vector3 pos)
    {
      if (cs.slides.dragBoxes)
      {
        // Dragging moves the box by how far the touch passes its edge: with a radius of 2 and the
        // touch 3.5 right of centre, the box moves 1.5 right so the touch sits on its edge.
        Vector3 wrp = pos - box.go.transform.position;
        Vector2 rad = box.rad;
        Vector3 ofs = Vector3.zero;
        // X axis
        if (wrp.x < -rad.x) { ofs.x = wrp.x + rad.x; }
        if (wrp.x > rad.x) { ofs.x = wrp.x - rad.x; }
        // Y axis
        if (wrp.y < -rad.y) { ofs.y = wrp.y + rad.y; }
        if (wrp.y > rad.y) { ofs.y = wrp.y - rad.y; }
        // apply
        if ((ofs.x != 0) | (ofs.y != 0))
        {
          box.go.transform.position += ofs;
          // The pivot's stored position moves with the box so its place inside the box is kept.
          pivo.sp                   += ofs;
          pivo.go.transform.position = pivo.sp;
        }
      }
    }
    /**************************************/
    private void centerArea(Vector3 pos, Vector3 pivpos)
    {
      if (cs.slides.centerBoxes)
      {
        box.go.transform.position = pos;
        pivo.sp                   = pivpos;
        pivo.go.transform.position = pivo.sp;
      }
    }
    /**************************************/
    private void centerKnob(Vector3 pos)
    { 
      // Works in offsets from the box centre; every limit equals the box radius on that axis.
      Vector3 gsp = box.go.transform.position;
      Vector3 ppos = pivo.sp - gsp;
      Vector3 kpos = pos - gsp;
      float lx1 =  box.rad.x;
      float lx2 =  box.rad.x;
      float ly1 =  box.rad.y;
      float ly2 =  box.rad.y;
      // With only ax on, the pivot follows the touch sideways and the knob moves only up and down
      // from it; with only ay on, the reverse; with both on, the pivot stays and the knob is
      // clamped on both axes.
      if (ax.on &  !ay.on)
      {
        ppos = new Vector3(Mathf.Clamp(kpos.x, -lx1, lx1), ppos.y,                          ppos.z);
        kpos = new Vector3(ppos.x,                          Mathf.Clamp(kpos.y, -ly2, ly2), kpos.z);
      }
      if (ay.on &  !ax.on)
      {
        ppos = new Vector3(ppos.x,                          Mathf.Clamp(kpos.y, -ly1, ly1), ppos.z);
        kpos = new Vector3(Mathf.Clamp(kpos.x, -lx2, lx2), ppos.y,                          kpos.z);
      }
      if (ax.on &  ay.on)
      {
        ppos = new Vector3(ppos.x,                          ppos.y,                          ppos.z);
        kpos = new Vector3(Mathf.Clamp(kpos.x, -lx2, lx2), Mathf.Clamp(kpos.y, -ly2, ly2), kpos.z);
      }
      pivo.go.transform.position = gsp + ppos;
      knob.go.transform.position = gsp + kpos;
    }
    /**************************************/
    public void addActions(CarControl cc)
    {
      if (hand == SteerHand.Hold)
      {
        // ax is driven by vertical knob offset and ay by horizontal, matching the direction
        // centerKnob lets each one move.
        if (ax.on)
        {
          float dy = knob.go.transform.position.y - pivo.go.transform.position.y;
          addAction(cc, ax, dy);
        }
        if (ay.on)
        {
          float dx = knob.go.transform.position.x - pivo.go.transform.position.x;
          addAction(cc, ay, dx);
        }
      }
    }
    /**************************************/
    private void addAction(CarControl cc, SteerAxis axis, float amp)
    {
      bool agile = true;
      float thresh = box.rad.x;
      float fsizy = box.rad.y;
      float hsizy = box.rad.y * 0.5f;
      // hold is zero, so there is no dead zone and the written value equals the offset.
      float hold = 0;
      if (axis.link == SteerLink.Turn)
      {
        float write = Mathf.Clamp(Mathf.Abs(amp) - hold, 0, 1000) * Mathf.Sign(amp);
        // Turning scales by the box's x radius: a radius of 2 and an offset of 1 add half the turn
        // limit to turnAuto.
        float limit = Mathf.Clamp(write / thresh, -1, 1);
        cc.actions.turnAuto += limit * cc.motion.turn.limit.y;
        cc.motion.turn.agile |= agile;
      }
      if (axis.link == SteerLink.Speed)
      {
        float write = Mathf.Clamp(Mathf.Abs(amp) - hold, 0, 1000) * Mathf.Sign(amp);
        float limitFore = Mathf.Clamp(write / fsizy, -1, 1);
        // Reverse saturates at half the y radius, twice as fast as forward: with a radius of 2, an
        // offset of 1 gives half the forward limit, while -0.5 already gives half the reverse
        // limit.
        float limitBack = Mathf.Clamp(write / hsizy, -1, 1);
        // A zero offset changes nothing, and speedSet is never cleared here, so the caller must
        // reset it.
        if (write > 0)
        {
          speedSet = true;
          speedAim = cc.motion.fore.limit.y * limitFore;
          cc.devs.engine.pedal = 1;
        }
        if (write < 0)
        {
          speedSet = true;
          // limitBack is negative here, so negating it scales the reverse limit by a positive
          // fraction.
          speedAim = cc.motion.fore.limit.x * -limitBack;
        }
      }
    }
    /**************************************/
    private void setState(SteerHand hs)
    {
      hand = hs;
    }
  }
  /******************************************************************************/
  [System.Serializable]
  public class WheelItem
  {
    public   GameObject            go0;
    public   GameObject            go1;
    public   GameObject            go2;
    public   Vector3               sp0;
    public   Vector3               sp1;
    public   Vector3               sp2;
  }
  /******************************************************************************/
  [System.Serializable]
  public class SteerWheel
  {
    public   WheelItem    joy;
    public   WheelItem    car;
    public   SteerHand    state;
    public   float        range;
    public   float        scale;
    /// <summary>
    /// Delays the wheel's appearance after a touch starts, so a short tap never shows it.
    /// </summary>
    public   ActionTimer  appear = new ActionTimer();
    public   float        speedAim;
    public   bool         speedSet;
    private  bool         navDown;
    private  bool         navHold;
    private  Vector3      navSpos;
    private  CarSteering  cs;
    /**************************************/
    public SteerWheel()
    {
    }
    /**************************************/
    public void init(CarSteering cs, string pathGo, float range1, float scale1, float appearInterval)
    {
      this.cs       = cs;
      range         = range1;
      scale         = scale1;
      state         = SteerHand.Off;
      appear.set(appearInterval);
      GameObject par = GameObject.Find(pathGo);
      joy.go0       = par.transform.Find("Joy0").gameObject;
      joy.go1       = par.transform.Find("Joy1").gameObject;
      joy.go2       = par.transform.Find("Wheel").gameObject;
      car.go0       = par.transform.Find("Car0").gameObject;
      car.go1       = par.transform.Find("Car1").gameObject;
      car.go2       = par.transform.Find("Car2").gameObject;
    }
    /**************************************/
    public void updatePosition(CarControl cc, CarActions ca)
    {
      // nav1 is used when it is down or held, otherwise nav2.
      navDown       = ca.nav1.down + ca.nav2.down > 0;
      navHold       = ca.nav1.hold + ca.nav2.hold > 0;
      navSpos       = (ca.nav1.down + ca.nav1.hold > 0)  ? ca.nav1.spos   : ca.nav2.spos;
      // off
      if (state == SteerHand.Off)
      {
        if (navDown)
        {
          appear.reset();
          setState(SteerHand.Grab);
        }
        // Off returns early, so the camera projections below run only while the wheel is active.
        return;
      }
      // setup
      Vector3 carRound  = CarSteering.mainCam.WorldToScreenPoint(cc.gob.transform.position + Vector3.up * 0.25f);
      // The car's forward in camera space gives carSidVec from its x and z, and carSidDir is that
      // turned a quarter turn; a forward of (1,0,0) gives (1,0) and (0,-1).
      Vector3 carFacing = CarSteering.mainCam.transform.worldToLocalMatrix.MultiplyVector(cc.gob.transform.forward);
      Vector3 carSidVec = new Vector3(carFacing.x, carFacing.z, 0).normalized;
      Vector3 carSidDir = new Vector3(carFacing.z, -carFacing.x, 0).normalized;
      // grab
      if (state == SteerHand.Grab)
      {
        // Letting go before the delay ends cancels; once it ends, the wheel centre is placed range
        // pixels from the touch along carSidVec.
        if (!navHold)
        {
          setState(SteerHand.Off);
        }
        else if (appear.timeout())
        {
          joy.sp0 = navSpos + carSidVec * range;
          joy.sp2 = navSpos + carSidVec * range;
          setState(SteerHand.Hold);
        }
      }
      // hold
      else if (state == SteerHand.Hold)
      {
        car.sp0 = carRound;
        // The car markers sit 5 percent of screen height from the car along the two screen
        // directions.
        car.sp1 = carRound + carSidVec * Screen.height * 0.05f;
        car.sp2 = carRound + carSidDir * Screen.height * 0.05f;
        joy.sp1 = navSpos;
        float jx          = joy.sp1.x - joy.sp0.x;
        float jy          = joy.sp1.y - joy.sp0.y;
        // Degrees plus 90: straight after the wheel appears with carSidVec (1,0), the touch lies
        // to the left of the centre, so Atan2 gives 180 and the wheel turns to 270.
        float joyAngle    = Mathf.Atan2(jy, jx)*180 / Mathf.PI + 90;
        joy.go2.transform.eulerAngles = new Vector3(0, 0, joyAngle);
        updateGobs(true);
        if (!navHold)
        {
          // After release, one more frame passes in Leave, which hides the markers before
          // returning to Off.
          setState(SteerHand.Leave);
        }
      }
      // leave
      else if (state == SteerHand.Leave)
      {
        updateGobs(false);
        setState(SteerHand.Off);
      }
    }
    /**************************************/
    public void addActions(CarControl cc)
    { 
      bool agile = true;
      if (state == SteerHand.Hold)
      {
        Vector2 vecJs = -(joy.sp1 - joy.sp0);
        Vector2 vecWh = (car.sp2 - car.sp0);
        // The cosine between the touch-to-centre vector and the car's sideways direction steers
        // from minus to plus the turn limit; a zero-length vector normalises to zero and adds
        // nothing.
        float dot = Vector2.Dot(vecWh.normalized, vecJs.normalized);
        float thresh = Mathf.Abs(dot);
        if (thresh > 0)
        {
          cc.actions.turnAuto += dot * cc.motion.turn.limit.y * 1.00f;
          cc.motion.turn.agile |= agile;
        }
        if ((GameSetup.Controls.fingersUsed == 1))
        {
          // One finger: length relative to 24 percent of screen height; at height 1000, a length
          // of 180 gives delta -0.25, a speed part of 0.6 and 0.6 of the forward limit, while 300
          // gives 0.6 of the reverse limit. Changes under 0.05 are ignored.
          float norm  = vecJs.magnitude / (Screen.height * 0.24f);
          float speedPart = 0;
          float delta = norm - 1;
          float adelt = Mathf.Abs(delta);
          float denom = 2.40f;
          if (adelt >= 0.050f)
          {
            if (delta < 0)
            {
              speedPart   = Mathf.Clamp01(-delta * denom);
              speedAim    = cc.motion.fore.limit.y * speedPart;
              cc.devs.engine.pedal = 1;
            }
            else
            {
              speedPart   = Mathf.Clamp01 (delta * denom);
              speedAim    = cc.motion.fore.limit.x * speedPart;
            }
            speedSet = true;
          }
        }
      }
    }
    /**************************************/
    private void adaptPosition()
    {
      Vector3 joyDir  = (joy.sp0 - joy.sp1).normalized;
      float   joyDist = Vector3.Distance(joy.sp0, joy.sp1);
      // Keeps the centre's distance from the touch between these bounds: with range 100 and scale
      // 2, about 26.5 and 159.5; beyond them the centre is pulled along the same direction.
      float   thresLo = range - range / (scale * 0.68f);
      float   thresHi = range + range / (scale * 0.84f);
      if (joyDist < thresLo)
      {
        joy.sp0 = joy.sp1 + joyDir * thresLo;
        joy.sp2 =  joy.sp0;
      }
      if (joyDist > thresHi)
      {
        joy.sp0 = joy.sp1 + joyDir * thresHi;
        joy.sp2 =  joy.sp0;
      }
    }
    /**************************************/
    private void updateGobs(bool show)
    {
      // Hidden markers are parked at the world origin rather than disabled.
      joy.go0.transform.position = show ? cs.toGuiPos(joy.sp0) : Vector3.zero;
      joy.go1.transform.position = show ? cs.toGuiPos(joy.sp1) : Vector3.zero;
      joy.go2.transform.position = show ? cs.toGuiPos(joy.sp2) : Vector3.zero;
      car.go0.transform.position = show ? cs.toGuiPos(car.sp0) : Vector3.zero;
      car.go1.transform.position = show ? cs.toGuiPos(car.sp1) : Vector3.zero;
      car.go2.transform.position = show ? cs.toGuiPos(car.sp2) : Vector3.zero;
    }
    /**************************************/
    private void setState(SteerHand s)
    {
      state = s;
    }
  }
}
