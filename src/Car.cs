/*
 * Runs one vehicle frame by frame: CarControl sets up or restores its component objects, senses
 * the ground and obstacles with raycasts, merges player input with autopilot steering into
 * per-axis speeds, and then moves the transform and animates the wheels. CarGoal chooses a road
 * object ahead and places an arrow on it. The arrow's side relative to the car feeds CarGoalDrift.
 * CarDriving averages that drift every half second to rate the driving and to pick a random new
 * favoured direction. Within each frame, feedActions must run before executeActions, which must
 * run before moveGameObject. The first stage clears and refills the actions and speed aims, the
 * next consumes them, and the last depends on the position saved at the end of its previous call.
 */
using UnityEngine;
using System;
using TCar.Save;

namespace TCar
{
  public class CarControl :ObjectControl
  {
    public GameObject           gob;
    //
    // Serialized variables
    //
    public CarStats             stats    = new CarStats();
    public CarMotion            motion   = new CarMotion();
    public CarDevices           devs     = new CarDevices();
    public CarPoints            points   = new CarPoints();
    public CarDriving           driving  = new CarDriving();
    public CarContacts          contacts = new CarContacts();
    public CarWheels            wheels   = new CarWheels();
    public CarActions           actions  = new CarActions();
    public CarGoal              goal     = new CarGoal();
    public CarBanner            banner   = new CarBanner();
    public CarTank              tank     = new CarTank();
    public CarHealth            health   = new CarHealth();
    public CarCoMass            cmass    = new CarCoMass();
    //
    public CarType              type;               // set from Inspector
    public bool                 taken;              // set from Inspector - isPlayer
    public int                  gismoID;            // set from Inspector
    public BodyKinetics         kinex    = new BodyKinetics();
    public CarState             state;
    public CarShadows           shadows;
    public string               screenName;         // set from Inspector
    public Color[]              screenColors;       // set from Inspector
    public string[]             about;              // set from Inspector
    public CarSubControl        sub;                // set from Inspector
    public StoreControl         store = new StoreControl();
    public CarWindows           window = new CarWindows();
    /// <summary>
    /// Set by give and used by updateGoalRoads, so give must be called before goal roads are
    /// searched.
    /// </summary>
    RoadMapper mapper;
    //
    void Awake()
    {
      gob = gameObject;
    }
    /// <summary>
    /// Always clears taken, whatever the Inspector set. The position is saved early so that the
    /// first animateWheels call measures its displacement from the starting point.
    /// </summary>
    public void start(int idx)
    {
      //
      // Remember some essentials
      index = idx;
      taken = false;
      //
      // Initialize devices
      banner.init(this);
      points.savePosition(gob);
      devs.init(gob);
      tank.init(this, stats.fuelNow, stats.fuelCapacity, stats.fuelConsumption);
      health.init(this);
      stats.init();
      goal.init(gob);
      //
      kinex.init(gob);
      store.update();
      setState(CarState.Normal);
    }
    /// <summary>
    /// Restores saved state over a started car. kinex.import writes through the Transform and
    /// Rigidbody that kinex.init stores, so start must have run first.
    /// </summary>
    public void import(SaveCar o)
    {
      taken   = o.taken;
      gismoID = o.gismoID;
      //
      kinex.import(o.kinex);
      store.import(o.store);
      stats.import(o.stats);
      motion.import(o.motion);
      devs.import(o.devs);
      driving.import(o.driving);
      goal.import(o.goal);
      banner.import(o.banner);
      tank.import(o.tank);
      health.import(o.health);
      cmass.import(o.cmass);
      sub.import (o);
    }
    //
    public float getValue(string name)
    {
      if (name.StartsWith("load"))
      {
        if(name.EndsWith("Now")) return Mathf.Round(store.totalWeight());
        if(name.EndsWith("Max")) return Mathf.Round(store.payload);
      }
      
      if(name.StartsWith("range"))
      {
        float  cap = tank.fuel.capacity;
        float  lev = tank.fuel.level;
        float  con = stats.fuelConsumption;
        if(name.EndsWith("Now")) return Mathf.Round((cap*lev)/con);
        if(name.EndsWith("Max")) return Mathf.Round(cap/con);
      }
      
      if(name.StartsWith("health"))
      {
        if(name.EndsWith("Gear")) return Mathf.Round(stats.healthGear);
        if(name.EndsWith("Body")) return Mathf.Round(stats.healthBody);
      }
          
      return 0;
    }
    //
    public void setCenterOfMass(CarCoMass cm)
    {
      Rigidbody bd = gob.GetComponentInParent<Rigidbody>();
      Vector3    o = bd.centerOfMass;
      Vector3    n = new Vector3
      (o.x * cm.scale.x + cm.shift.x,
       o.y * cm.scale.y + cm.shift.y,
       o.z * cm.scale.z + cm.shift.z);
      bd.centerOfMass = n;
      //
      cmass.shift = cm.shift;
      cmass.scale = cm.scale;
      cmass.myOld = o.ToString("0.000");
      cmass.myNew = n.ToString("0.000");
    }
    //
    public void give(RoadMapper mapper, ThreeLiners threels)
    {
      this.mapper = mapper;
      banner.handout(threels);
    }
    //
    public void setState(CarState state)
    {
      this.state = state;
    }
    //
    public void updateStates()
    {
      updateContacts();
      shadows.updateStates();
      driving.qualify (goal);
      driving.consider(this);
      updateLights();
      updateTank();
      updateHealth();
      updateStats();
    }
    /// <summary>
    /// Four short rays give 0/1 flags. The wheel rays start 0.1 above the origin at the front
    /// (wheel.x) and rear (wheel.y) offsets and reach 0.3 down, so they detect ground within 0.2
    /// below the origin. The bumper rays start halfway to each bumper.
    /// </summary>
    void updateContacts()
    {
      bool        hit;
      Ray         rr;
      Transform   ct = gob.transform;
      //
      rr      = new Ray(ct.position + ct.up * 0.1f + ct.forward * points.wheel.x, -ct.up);
      hit     = Physics.Raycast(rr, 0.3f, LayerMasks.anyStructure);
      contacts.wheels.x = (hit? 1: 0);
      //
      rr      = new Ray(ct.position + ct.up * 0.1f + ct.forward * points.wheel.y, -ct.up);
      hit     = Physics.Raycast(rr, 0.3f, LayerMasks.anyStructure);
      contacts.wheels.y = (hit? 1: 0);
      //
      rr      = new Ray(ct.position + ct.up * 0.35f + ct.forward * points.bumper.x*0.5f, ct.forward);
      hit     = Physics.Raycast(rr, points.bumper.x*0.5f + 0.16f, LayerMasks.anyStructure);
      contacts.bumpers.x = (hit? 1: 0);
      //
      rr      = new Ray(ct.position + ct.up * 0.35f + ct.forward * points.bumper.y*0.5f, -ct.forward);
      // A negative bumper.y keeps this length positive. For example, -2 starts the ray 1 behind
      // the origin and casts it 1.1 backwards.
      hit     = Physics.Raycast(rr, -points.bumper.y*0.5f + 0.1f, LayerMasks.anyStructure);
      contacts.bumpers.y = (hit? 1: 0);
      //
      contacts.wheeled = (contacts.wheels.x + contacts.wheels.y > 0);
      // Only the player's car refreshes grounded and ground; other cars keep their previous
      // values.
      if(taken) contacts.updateGroundContact(ct);
    }
    void updateLights()
    {
      // The light component is written only when the requested state differs from its current one.
      if(devs.lights.headLightOn != devs.lights.headLight.enabled)
      {
        devs.lights.headLight.enabled = devs.lights.headLightOn;
      }
    }
    //
    void updateTank()
    {
      if (taken)
      {
        if (tank.connected) tank.filling = true;
        stats.fuelDirty = true;
      }
      tank.updateFrame();
    }
    void updateHealth()
    {
      health.updateFrame();
    }
    /// <summary>
    /// Only the player's car refreshes stats, and each dirty flag is cleared when it is consumed.
    /// Example: capacity 60 and level 0.4567 give fuelNow 27.40, and a gear value of 0.873 gives
    /// healthGear 87.
    /// </summary>
    void updateStats()
    {
      if (taken)
      {
        CarStats s = stats;
        if (s.fuelDirty)
        {
          s.fuelDirty = false;
          s.fuelNow   = Mathf.Round(tank.fuel.capacity * tank.fuel.level * 100f)/100f;
        }
        //
        if (s.cargoDirty)
        {
          s.cargoDirty    = false;
          s.cargoLoaded   = store.ibrowse.count;
        }
        //
        if (s.healthDirty)
        {
          s.healthDirty = false;
          s.healthGear  = Mathf.Round(health.gear.value * 100f);
          s.healthBody  = Mathf.Round(health.body.value * 100f);
        }
      }
    }
    //
    public void applyDamage(DamageComponent gear, DamageComponent body)
    {
      health.reduceBy(gear.volume * 0.02f, body.volume * 0.12f);
      stats.healthDirty = true;
    }
    //
    public void setBroken()
    {
      if (state == CarState.Normal) health.broken = 1;
    }
    //
    // Feeding control actions
    //
    public void feedActions(CarActions ca, CarSteering cs, Camera mainCam, Camera guiCam)
    {
      actions.clear();
      clearMotions(cs);
      goal.updateDrift();

      // Apply player's control in case of direct control
      if (taken)
      {
        feedKeyInputActions(ca);
        //
        if (cs.device == SteerDevice.Sliders)
        {
          cs.slides.updateState(this, ca);
          cs.slides.addActions (this);
          // Runs after each device has stored its aim, so the aim reaches motion.fore.
          combineSpeeds (cs);
        }
        if (cs.device == SteerDevice.Wheel)
        {
          cs.wheel.updatePosition (this, ca);
          cs.wheel.addActions (this);
          combineSpeeds (cs);
        }
      }
      // Apply automatic settings
      //
      if(devs.autoCruise) feedAutoCruiseActions();
    }
    //
    void clearMotions(CarSteering cs)
    {
      motion.fore.speedAim  = Mathf.Infinity;
      motion.fore.agile     = false;
      motion.turn.agile     = false;
      cs.wheel.speedSet     = false;
      cs.slides.ss1.speedSet= false;
      cs.slides.ss2.speedSet= false;
      devs.engine.pedal     = 0;
      devs.brakes.pedal     = 0;
    }
    /// <summary>
    /// Bitwise OR merges the counts, so a key counts as down if either side has a non-zero value.
    /// </summary>
    void feedKeyInputActions(CarActions ca)
    {
      actions.arrowU.down |= ca.arrowU.down;
      actions.arrowD.down |= ca.arrowD.down;
      actions.arrowL.down |= ca.arrowL.down;
      actions.arrowR.down |= ca.arrowR.down;
      actions.keyA.down   |= ca.keyA.down;
      actions.keyL.down   |= ca.keyL.down;
      actions.keyR.down   |= ca.keyR.down;
      actions.keyE.down   |= ca.keyE.down;
    }
    //
    void feedAutoCruiseActions()
    {
      if (goal.roads.now == null) return;
      //
      float t = goal.drift.now;
      float a = Mathf.Abs(goal.drift.now);
      //
      if (a < 0.6f)
      {
        actions.arrowU.down++;
      }
      //
      if (a > 0f)
      {
        actions.turnAuto += t * motion.turn.limit.y * 1.6f;
      }
    }
    //
    // Combining acceleration speeds
    //
    public void combineSpeeds(CarSteering cs)
    {
      bool setagile = true;
      bool setWheel = cs.wheel.speedSet;
      bool setSlid1 = cs.slides.ss1.speedSet;
      bool setSlid2 = cs.slides.ss2.speedSet;
      //
      if (setWheel)
      {
        motion.fore.speedAim = cs.wheel.speedAim;
        motion.fore.agile   |= setagile;
      }
      if (setSlid1)
      {
        motion.fore.speedAim = cs.slides.ss1.speedAim;
        motion.fore.agile   |= setagile;
      }
      if (setSlid2)
      {
        motion.fore.speedAim = cs.slides.ss2.speedAim;
        motion.fore.agile   |= setagile;
      }
    }
    //
    // Execute combined motions
    //
    public void executeActions()
    {
      //
      if (devs.engine.isOn)
      {
        if(contacts.wheeled)
        {
          if (actions.arrowU.down > 0)
          {
            motion.fore.accelerate(motion.fore.limit.y * 1.01f, 0.04f);
            devs.engine.pedal = 1;
          }
          if (actions.arrowD.down > 0)
          {
            motion.fore.accelerate(motion.fore.limit.x * 1.01f, 0.05f);
            devs.brakes.pedal = 1;
          }
        }
        if (actions.arrowL.down > 0)
        {
          motion.turn.accelerate(motion.turn.limit.x * 1.05f, 0.07f);
        }
        if (actions.arrowR.down > 0)
        {
          motion.turn.accelerate(motion.turn.limit.y * 1.05f, 0.07f);
        }
      }
      //
      if (actions.keyA.down > 0)
      {
        // Flips auto cruise and gives sound and text feedback for the new state.
        bool  toggle = (!devs.autoCruise);
        //
        devs.autoCruise = (toggle);
        if (toggle) Sounds.play(Sound.BfxGongAShort01, 0.7f, 1f, 3f);
        if(!toggle) Sounds.play(Sound.SwLightOff11);
        GuiText.pop(GuiText.Text.AutoDrive, toggle);
      }
      //
      if (actions.keyL.down > 0)
      {
        bool  toggle = (!devs.lights.headLightOn);
        //
        devs.lights.headLightOn = (toggle);
        if (toggle) Sounds.play(Sound.SwLightOn12);
        if(!toggle) Sounds.play(Sound.SwLightOff12);
        GuiText.pop(GuiText.Text.HeadLights, toggle);
      }
      //
      if (actions.keyR.down > 0)
      {
        reviveMe();
      }
      
      addTouchForeSpeed();
      
      devs.lights.updateMaterials(devs.brakes.pedal);
      motion.fore.damp(1, 0.25f, 0.02f, 0.05f, 0.01f);
      motion.turn.damp(1, 0.4f,  0.06f, 0.05f, 0.03f);
      motion.dampFore(contacts);
    }
    //
    void reviveMe()
    {
      float       costs  = GameControl.o.reviveCosts;
      bool        enough = (Scoring.score.value >= costs);
      if (enough)
      {
        Sounds.play(Sound.FxPowerUp02, Sound.FxPowerUp03, 1f, 5f);
        rescueMe();
        repairMe();
        refillMe();
        GuiText.pop(GuiText.Text.CarRevived);
        Scoring.awardPrize(CooSpace.World, gob, -(int)costs);
      }
      else
      {
        Sounds.play(Sound.BfxAccGong02, 1f);
        Sounds.play(Sound.CoinsCash011, 1f);
        GuiText.pop(GuiText.Text.CantRevive, costs);
      }
    }
    //
    void addTouchForeSpeed()
    {
      if(!devs.engine.isOn) return;
      
      if(motion.fore.speedAim != Mathf.Infinity)
      {
        float dt   = Timing.dtime * 60f;
        bool  dir  = (Mathf.Sign(motion.fore.speed) != Mathf.Sign(motion.fore.speedAim));
        float spd  = (dir? 0.15f: 0.06f);
        //
        motion.fore.speed = Mathf.MoveTowards(motion.fore.speed, motion.fore.speedAim, spd * dt);
        //
        if (motion.fore.speedAim < 0) devs.brakes.pedal = 1;
      }
    }
    //
    // Moving the vehicle's GameObject
    //
    public void moveGameObject()
    {
      gob.transform.position += gob.transform.forward * motion.fore.speed * Timing.dtime;
      gob.transform.Rotate(0, (motion.turn.speed+actions.turnAuto) * Timing.dtime, 0);
      //
      if (taken && contacts.grounded)
        gob.GetComponent<Rigidbody>().AddForce
        (contacts.ground.project * motion.fore.speed * Timing.dtime * 60f);
      //
      animateWheels();
      points.savePosition(gob);
    }
    //
    public void animateWheels()
    {
      Vector3 d  = gob.transform.position - points.posSaved;
      Vector3 df = Vector3.Project(d, gob.transform.forward);
      float   ra = Vector3.Dot(df, gob.transform.forward) * 240f;
      float   ay = (motion.turn.speed+actions.turnAuto) / motion.turn.limit.y * 30f;
      //
      for (int n=0; n<wheels.roll.Length; n++) wheels.roll[n].transform.Rotate(0, ra, 0);
      for (int n=0; n<wheels.turn.Length; n++)
      {
        Vector3 q = wheels.turn[n].transform.localEulerAngles;
        q.y = ay;
        wheels.turn[n].transform.localEulerAngles = q;
      }
    }
    //
    public void updateSoundSmoke(Camera mainCam)
    {
      CarDeviceEffect es = devs.sound;
      CarDeviceEffect ss = devs.smoke;
      float dist = Vector3.Distance(gob.transform.position, mainCam.transform.position);
      float dang = Mathf.Clamp(dist - es.range.x, 0, es.range.y) / es.range.y;
      //
      es.level = 1 - dang;
      ss.isOn  = (dist < ss.range.y);
      //
      int change = ((es.level > 0 && !es.isOn)? +1: 0) +
                   ((es.level <= 0 &&  es.isOn)? -1: 0);
      if (change != 0)
      {
        es.isOn = (change > 0? true: false);
        sub.engine.setSounds(es.isOn);
      }
    }
    //
    // Find Goal Roads & Arrow Sprites
    //
    public void  updateGoalRoads()
    {
      goal.findRoadsAhead(mapper);
      goal.updateRoads(driving.direction);
    }
    //
    void refillMe()
    {
      tank.setLevel(1f);
    }
    void repairMe()
    {
      health.gear.value = 1f;
      health.body.value = 1f;
      stats.healthDirty = true;
    }
    /// <summary>
    /// Casts from height 500 straight down for up to 1000, ignoring cars. On a hit, pitch and roll
    /// are removed by looking along the flattened heading, and the car is then placed on the hit
    /// point.
    /// </summary>
    void rescueMe()
    {
      RaycastHit  info;
      Transform   tm  = gob.transform;
      Ray rey = new Ray(new Vector3(tm.position.x, 500f, tm.position.z), Vector3.down);
      //
      if(Physics.Raycast(rey, out info, 1000f, LayerMasks.anyStructureNotCar))
      {
        Vector3 flat = new Vector3(tm.forward.x, 0f, tm.forward.z).normalized;
        gob.transform.LookAt(tm.position + flat);
        gob.transform.position = info.point;
      }
    }
  }
  [System.Serializable]
  public class CarGoal
  {
    public GameObject                  arrow;
    /// <summary>
    /// When true, the next updateRoads call re-places the arrow even if the target road is
    /// unchanged.
    /// </summary>
    [HideInInspector] public bool      update = true;
    //
    GameObject goCar;
    public RoadQuad    roads     = new RoadQuad();
    public CarGoalDrift drift    = new CarGoalDrift();
    //
    public void init(GameObject goCar)
    {
      this.goCar = goCar;
    }
    public void import(SaveGoal o)
    {
      drift.import (o.drift);
      update = o.update;
    }
    //
    public void arrowCreate(GameObject arrowPrefab, Color color)
    {
      arrow       = GameObject.Instantiate(arrowPrefab);
      arrow.name  = goCar.name + "Goal";
      arrow.transform.parent = GameObject.Find("CarGoals").transform;
      MeshRenderer[] mr = arrow.GetComponentsInChildren<MeshRenderer>();
      mr[0].material.color = color;
      mr[1].material.color = color;
    }
    public void arrowShow(bool s)
    {
      arrow.SetActive(s);
    }
    //
    public void updateDrift()
    {
      if(roads.now == null) return;
      Vector3 pos = arrow.transform.position - goCar.transform.position;
      float   dir = Vector3.Dot(goCar.transform.right, pos.normalized);
      //
      drift.now   = dir;      // Range [-1, 1]
      drift.sum  += dir;
      drift.count++;
    }
    //
    public void findRoadsAhead(RoadMapper mapper)
    {
      Transform   trans = goCar.transform;
      Vector3     front = trans.position + trans.forward * 5f;
      MapperQuad  quadm = mapper.findQuadAt(front);
      if(quadm != null)
      {
        Vector3  leftp = front - trans.right * 1.25f;
        Vector3  cenp  = front;
        Vector3  rightp= front + trans.right * 1.25f;
        Vector3  dists = Vector3.zero;
        Vector3  distm = Vector3.one * 1000f;
        roads.left = roads.right = null;
        //
        for(int n=0; n<quadm.roads.Count; n++)
        {
          GameObject obj = quadm.roads[n] as GameObject;
          dists.x = Vector3.Distance(leftp,  obj.transform.position);
          dists.y = Vector3.Distance(cenp,   obj.transform.position);
          dists.z = Vector3.Distance(rightp, obj.transform.position);
          //
          if(dists.x < distm.x) {distm.x = dists.x; roads.left   = obj;}
          if(dists.y < distm.y) {distm.y = dists.y; roads.middle = obj;}
          if(dists.z < distm.z) {distm.z = dists.z; roads.right  = obj;}
        }
      }
    }
    //
    public void updateRoads(CarDirection direction)
    {
      GameObject  target = roads.now ;
      if(roads.left   != null & direction.favored == CarDirections.Left)   target = roads.left;
      if(roads.middle != null & direction.favored == CarDirections.Ahead)  target = roads.middle;
      if(roads.right  != null & direction.favored == CarDirections.Right)  target = roads.right;
      //
      if(target != null && (target != roads.now | update))
      {
        float   along = Vector3.Dot(goCar.transform.forward, target.transform.forward);
        float   side  = Mathf.Sign(along);  
        // side flips the road's right when the road faces away from the car, so the arrow sits
        // 0.45 to the car's right of the road centre, 0.1 up. The 180-degree turn then points it
        // along the car's travel.
        arrow.transform.position = target.transform.position + target.transform.right * 0.45f * side + Vector3.up * 0.1f;
        arrow.transform.rotation = target.transform.rotation;
        if(side < 0) arrow.transform.Rotate(0, 180, 0);
        //
        update    = false;
        roads.now = target;
      }
    }
  }
  //
  [System.Serializable]
  public class CarGoalDrift
  {
    public float time, now, sum, count;
    public float avg0, avg1;
    
    public void import(SaveGoalDrift o)
    {
      time  = o.time;
      now   = o.now;
      sum   = o.sum;
      count = o.count;
      avg0  = o.avg0;
      avg1  = o.avg1;
    }
  }
  //
  [System.Serializable]
  public class CarContactGround
  {
    public Vector3  origin, normal, project;
    public float    reach;
  }
  //
  [System.Serializable]
  public class CarContacts
  {
    public bool                 wheeled, grounded;
    /// <summary>
    /// x is the front flag and y the rear flag, each 0 or 1.
    /// </summary>
    public Vector2              wheels, bumpers;
    public CarContactGround     ground;
    //
    public void updateGroundContact(Transform tm)
    {
      ground.origin = tm.position + tm.up * 0.1f;
      RaycastHit  info;
      Ray         ray = new Ray(ground.origin, -tm.up);
      bool        hit = Physics.Raycast(ray, out info, ground.reach,
                                        LayerMasks.anyStructureNotCar);
      //
      grounded = hit;
      ground.normal  = Vector3.zero;
      ground.project = Vector3.zero;
      if(hit)
      {
        ground.normal  = info.normal;
        ground.project = Vector3.ProjectOnPlane(tm.forward, ground.normal);
      }
    }
  }
  //
  // GameObjects of wheels for animations
  //
  [System.Serializable]
  public class CarWheels
  {
    public GameObject[]   turn;
    public GameObject[]   roll;
  }
  //
  [System.Serializable]
  public class CarMotionAxis
  {
    public float          speed;          // as [m/s]
    public Vector2        limit;          // [m/s], x:Back|Left, y:Fore|Right
    public bool           agile;          // Enables retention
    public float          speedAim;       // Speed aim.
    //
    public void damp(float f0, float p1, float f1, float p2, float f2)
    {
      //
      // f0 is for agile factor
      // p1 : f1 (highest end) - motion speed factor
      // p2 : f2 (lowest end)  - damping added speed factor
      //
      float dt  = Timing.dtime * 60f;
      float abs = Mathf.Abs(speed);
      float vb  = limit.x;
      float vf  = limit.y;
      //
      if(agile)                   speed *= f0;
      else if(abs > vf*p1)        speed *= (1 - f1 * dt);
      else if(abs > vf*p2)        speed -= Mathf.Sign(speed) * vf * f2 * dt;
      else                        speed = 0;
      //
      speed = Mathf.Clamp(speed, vb, vf);
    }
    /// <summary>
    /// Adds spmax*delta*ratio per 60 Hz frame, where ratio is the remaining fraction of the target,
    /// capped at 0.4 when the signs match. Example: spmax 10.1, speed 5 and delta 0.04 add 0.1616;
    /// from -3 the ratio is 1.297 uncapped, adding 0.524.
    /// </summary>
    public void accelerate(float spmax, float delta)
    {
      bool  setagile = true;
      float agiledta = delta * Timing.dtime * 60f;
      bool  signedop = (Mathf.Sign(speed) != Mathf.Sign(spmax));
      float rest     = spmax - speed;
      float ratio    = rest / spmax;
      float agilemin = (signedop? ratio: Mathf.Clamp(ratio, 0, 0.4f));
      float agilepls = spmax * agiledta * agilemin;
      speed += agilepls;
      //
      agile |= setagile;
    }
    public void import(SaveMotionAxis o)
    {
      agile    = o.agile;
      limit    = o.limit;
      speed    = o.speed;
      speedAim = o.speedAim;
    }
  }
  //
  [System.Serializable]
  public class CarMotion
  {
    public CarMotionAxis  fore;
    public CarMotionAxis  turn;
    /// <summary>
    /// Cuts speed by a quarter on each call while moving into a blocked bumper.
    /// </summary>
    public void dampFore(CarContacts contacts)
    {
      // Bumpers
      if((contacts.bumpers.x > 0f) & (fore.speed > 0)) fore.speed *= 0.75f;
      if((contacts.bumpers.y > 0f) & (fore.speed < 0)) fore.speed *= 0.75f;
    }
    public void import(SaveMotion o)
    {
      fore.import(o.fore);
      turn.import(o.turn);
    }
  }
  //
  [System.Serializable]
  public class CarPoints
  {
    public Vector2        wheel;
    public Vector2        bumper;
    public Vector3        lookFore1;
    public Vector3        lookFore2;
    public Vector3        lookBack;
    public Vector3        lookLeft;
    public Vector3        lookRight;
    /// <summary>
    /// Position at the last savePosition call, used as the baseline for wheel roll.
    /// </summary>
    public Vector3        posSaved = Vector3.zero;
    public void savePosition(GameObject gob)
    {
      posSaved = gob.transform.position;
    }
  }
  //
  [System.Serializable]
  public class CarDriving
  {
    public CarDriveQuality      quality;
    public float                calmSince;      // [s]
    public Vector2              curving;
    public CarDirection         direction;
    public void import(SaveDriving o)
    {
      quality       = o.quality;
      calmSince     = o.calmSince;
      curving       = o.curving;
      //
      direction.canChange   = o.direction.canChange;
      direction.favored     = o.direction.favored;
      direction.favoredText = o.direction.favoredText;
    }
    //
    public void qualify(CarGoal goal)
    {
      float now = Timing.ctime;
      if ((now - goal.drift.time) >= 0.5f)
      {
        goal.drift.time = now;
        goal.drift.avg0 = goal.drift.avg1;
        goal.drift.avg1 = (goal.drift.count < 1 ? 0f : goal.drift.sum / goal.drift.count);
        goal.drift.sum = 0;
        goal.drift.count = 0;
        //
        curving.x = Mathf.Round(goal.drift.avg1 * 1000f);
        curving.y = Mathf.Round((goal.drift.avg1 - goal.drift.avg0) * 1000f);
        //
        float abs = Mathf.Abs(curving.y);
        if (abs > 100f) quality = CarDriveQuality.Wildly;
        if (abs <= 100f) quality = CarDriveQuality.Curvy;
        if (abs <= 30f) quality = CarDriveQuality.Calm;
        if (Mathf.Abs(goal.drift.now) > 0.15f) quality = CarDriveQuality.Turning;
        //
        calmSince += 0.5f;
        if (abs > 60f) calmSince = 0;
        //
        if (direction.favored == CarDirections.Left) direction.favoredText = "<<  Turn Left";
        if (direction.favored == CarDirections.Ahead) direction.favoredText = "||  Straight Ahead";
        if (direction.favored == CarDirections.Right) direction.favoredText = ">>  Turn Right";
      }
    }
    //
    public void consider(CarControl cc)
    {
      if(cc.devs.autoCruise)
      {
        // Considering does desinging a new path
        //
        bool canChange = (direction.canChange == CarCanChange.Always |
                         (direction.canChange == CarCanChange.IfNotTaken & !cc.taken));
        //
        // IF [Can Design] && [Haven't drifted too long] THEN [Consider Desision]
        if(canChange && calmSince >= 4f)
        {
          calmSince = 0f;
          int vary  = UnityEngine.Random.Range(0, 4);
          //
          if (vary == 0) direction.favored = CarDirections.Left;
          if (vary == 1) direction.favored = CarDirections.Ahead;
          if (vary == 2) direction.favored = CarDirections.Ahead;
          if (vary == 3) direction.favored = CarDirections.Right;
        }
      }
    }
  }
  //
  [System.Serializable]
  public class CarDirection
  {
    public CarCanChange         canChange;
    public CarDirections        favored;
    public string               favoredText;
  }
  //
  [System.Serializable]
  public class CarCoMass
  {
    public Vector3        shift;
    public Vector3        scale;
    public string         myOld, myNew;
    public void import(SaveCoMass o)
    {
      shift = o.shift;
      scale = o.scale;
      myOld = o.myOld;
      myNew = o.myNew;
    }
  }
  //
  [System.Serializable]
  public class BodyKinetics
  {
    public Transform       tm;
    public Rigidbody       rb;
    /// <summary>
    /// Must run before import, which writes through both references.
    /// </summary>
    public void init(GameObject go)
    {
      tm = go.transform;
      rb = go.GetComponent<Rigidbody>();
    }
    public void import(SaveBodyKinex o)
    {
      tm.position        = o.tm.position;
      tm.rotation        = o.tm.rotation;
      tm.localScale      = o.tm.locScale;
      //
      rb.drag            = o.rb.drag;
      rb.angularDrag     = o.rb.dragA;
      rb.velocity        = o.rb.velocity;
      rb.angularVelocity = o.rb.velocityA;
      rb.centerOfMass    = o.rb.centerMass;
    }
  }
  //
  // Car's Shadows Controlling Class
  //
  [System.Serializable]
  public class CarShadows
  {
    GameObject           gob;
    public CarShadow     s1 = new CarShadow();
    public CarShadow     s2 = new CarShadow();
    //
    public void initSprites(GameObject gob, bool useShadow)
    {
      this.gob = gob;
      s1.initSprite(gob.transform.FindChild("Shadow/S1").gameObject, useShadow);
      s2.initSprite(gob.transform.FindChild("Shadow/S2").gameObject, useShadow);
    }
    public void updateSprites()
    {
      s1.updateSprite(gob);
      s2.updateSprite(gob);
    }
    public void updateStates()
    {
      s1.updateState(gob.transform);
      s2.updateState(gob.transform);
    }
  }
  //
  [System.Serializable]
  public class CarShadow
  {
    public GameObject      gob;
    public SpriteRenderer  render;
    public bool            enabled;
    public Vector3         pos;
    public bool            grndHit;
    public Vector3         grndPoint;
    public Vector3         grndNormal;
    //
    public void initSprite(GameObject gobject, bool use)
    {
      gob = gobject;
      if(gob != null)
      {
        render = gob.GetComponent<SpriteRenderer>();
        render.enabled = use;
        enabled = use;
      }
    }
    /// <summary>
    /// The sprite is shown only if enabled and the last ground ray hit. It is lifted 0.01 along the
    /// normal, faces along the normal and is turned to the car's heading.
    /// </summary>
    public void updateSprite(GameObject carGob)
    {
      if(render == null)
      {
        Debug.LogError("AutoShadow.updateSprite() render was NULL !");
        return;
      }
      //
      render.enabled = (enabled & grndHit);
      if(render.enabled)
      {
        gob.transform.position = grndPoint + grndNormal * 0.01f;
        gob.transform.rotation = Quaternion.LookRotation(grndNormal, carGob.transform.forward);
      }
    }
    /// <summary>
    /// Casts straight down up to 4 from 0.1 above a point pos.z along the car's forward. On a miss,
    /// the old point and normal remain, but grndHit hides the sprite.
    /// </summary>
    public void updateState(Transform t)
    {
      RaycastHit  info;
      Ray         ray = new Ray(t.position + Vector3.up*0.1f + t.forward*pos.z, Vector3.down);
      grndHit = Physics.Raycast(ray, out info, 4f, LayerMasks.anyStructureNotCar);    
      if(grndHit)
      {
        grndPoint  = info.point;
        grndNormal = info.normal;
      }
    }
  }
  //
  [System.Serializable]
  public class CarWindows
  {
    public Renderer left;
    public Renderer right;
    public Renderer front;
    public Renderer back;
    public Renderer normal;
    public Renderer bright;
  }
}
