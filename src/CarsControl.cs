/*
 * Scene-wide car manager plus the bundle of components for one car. Awake publishes the singleton
 * o, and init then builds state in a fixed order. That order is the lane lists, steering, the road
 * grid from scene objects named RoadS or RoadD, one GameCar per child of the Cars object, per-car
 * controller setup, and last the control layout. Each frame updateFrame merges keyboard and GUI
 * input into one shared CarActions and, unless paused, runs every Normal or Broken car through the
 * same update sequence. It then checks the player car for breakdown and handles hotkeys, and pause
 * and escape still work while paused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TCar
{
  /******************************************************************************/
  [System.Serializable]
  public class CarsCenterOfMass
  {
    public  Vector3      shift;
    public  Vector3      scale;
  }
  /******************************************************************************/
  public class CarsControl : MonoBehaviour
  {
    /// <summary>
    /// Static instance set in Awake; init and import depend on it being assigned before they run.
    /// </summary>
    static  public CarsControl    o;
            public Transform      carsTm;
            /// <summary>
            /// A car's position in this list equals its child index under the Cars object and is
            /// also its start index and arrow colour seed.
            /// </summary>
            public List<GameCar>  cars = new List<GameCar>();
            public CarActions     actions = new CarActions();
            public CarSteering    steering;
            public CarCoMass      comass = new CarCoMass();
            public ThreeLiners    threels = new ThreeLiners();
            // mantle
            public  Camera        mainCamera;
            public  Camera        guiCamera;
            public  GuiControl    guiCon;
            public  GuiDialogs    guiDia;
            // nav arrows
            public  bool          arrowsShow;
            public  GameObject    arrowPrefab;
            // map
            public  RoadMapper    mapper;

    /**************************************/
    void Awake()
    {
      o = this;
    }
    /**************************************/
    public void init()
    {
      threels.createList();
      steering = gameObject.GetComponent<CarSteering>();
      // The same screen-height factor of 0.24 and the value 2.40 are also hard-coded in
      // SteerWheel.addActions.
      steering.init(Screen.height*0.24f, 2.40f, 0.35f);
      steering.give(mainCamera, guiCamera);
      loadRoadObjects();
      loadCarObjects();
      initCarControllers();
      // A delta of zero applies the saved finger count without toggling it, playing a sound or
      // saving the layout.
      updateControlMode(0);
    }
    /**************************************/
    public void import(TCar.Save.SaveCars o)
    {
      // The parameter o hides the static instance here, so the list is reached through
      // CarsControl.o; the save must not hold more cars than the list, or indexing fails.
      for (int i = 0; i < o.cars.Length; i++)
      {
        CarsControl.o.cars[i].cc.import(o.cars[i]);
      }
    }
    /**************************************/
    public void updateFrame()
    {
      // The player car is fetched once up front and used after the loop for the condition check
      // and hotkeys.
      GameCar car = CarMaster.getMyCar();
      // Input is rebuilt from scratch each frame: cleared, then keyboard, then GUI inputs layered
      // on top.
      actions.clear();
      actions.addKeyboardInputs();
      guiCon.updateInputs(actions);
      guiDia.updateInputs();
      if (!Sim.pausing)
      {
        foreach (GameCar it in cars)
        {
          CarControl e = it.cc;
          // Cars in any state other than Normal or Broken are left frozen; for the rest, steps run
          // in a fixed order so actions are fed before they are executed and the object moves
          // before sounds and goals update.
          if ((e.state == CarState.Normal) | (e.state == CarState.Broken))
          {
            e.updateStates();
            e.shadows.updateSprites();
            e.feedActions(actions, steering, mainCamera, guiCamera);
            e.executeActions();
            e.moveGameObject();
            e.sub.update(actions);
            e.updateSoundSmoke(mainCamera);
            e.updateGoalRoads();
          }
        }
        // Only the player car is checked for breakdown, so other cars never start the
        // self-destruct sequence from here.
        car.checkCondition();
        updateCamTarget();
        updateCarNuker();
      }
      // Called even while paused; inside, only the pause and escape keys are handled in that case.
      executeKeyActions(car);
      guiCon.updateFrame(actions, car);
      guiDia.updateFrame();
    }
    /**************************************/
    public void updateCarNuker()
    {
      if (CarNuker.o.live)
      {
        CarNuker.o.update();
      }
    }
    /**************************************/
    public void executeKeyActions(GameCar car)
    {
      if (!Sim.pausing)
      {
        if (actions.keyN.down > 0)
        {
          Sounds.play(Sound.SwToggle04, 1.0f, 3.0f);
          // Key N plays a toggle sound and then hands the selector a step of one.
          CarMaster.selector.take(1);
        }
        if (actions.keyC.down > 0)
        {
          updateControlMode(1);
        }
        if (actions.keyT.down > 0)
        {
          CarMaster.selectNext();
        }
        if (actions.keyA1.down > 0)
        {
          // The last two arguments set the spawn height as car height times y1 plus y2, so road
          // coins use a fixed 1.2 while car coins and goods sit 0.3 above the full car height.
          spawnBonWave(PopType.RoadCoins, PopKind.Pattern, PopRun.Norm, 25, 10, 0.0f, 1.2f);
        }
        if (actions.keyA2.down > 0)
        {
          spawnBonWave(PopType.CarCoins,  PopKind.Any,     PopRun.Norm, 15, 12, 1.0f, 0.3f);
        }
        if (actions.keyA3.down > 0)
        {
          spawnBonWave(PopType.CarGoods,  PopKind.Any,     PopRun.Norm,  2,  2, 1.0f, 0.3f);
        }
        if (actions.keyA4.down > 0)
        {
          // Key A4 marks the player car broken directly, bypassing the health check.
          car.cc.setBroken();
        }
        if (actions.keyTop.down > 0)
        {
          setUpperKeys(1);
        }
        CameraControl.o.applyInputs(actions.keyV);
      }
      if (actions.keyPause.down > 0)
      {
        GameCon.togglePause();
      }
      if ((actions.keyEsc.down > 0) && (GameCon.mode == GameMode.InGame))
      {
        GameCon.enterMenu(TCar.Menu.PageID.iInGame);
      }
    }
    /**************************************/
    private void updateCamTarget()
    {
      CameraControl.o.mainCam.target.updateSpeed();
    }
    /**************************************/
    private void spawnBonWave(PopType st, PopKind sk, PopRun sr, int count, float rate, float y1, float y2)
    {
      GameCar car = CarMaster.getMyCar();
      BonPopper.o.newWave(st, sk, sr, car.cc.transform, count, rate, car.oi.heights.z * y1 + y2);
    }
    /**************************************/
    public void setUpperKeys(int delta)
    {
      if (delta != 0)
      {
        // Any nonzero delta has the same effect; its sign and size are ignored.
        guiCon.changeMask(0, -guiCon.sideUppers, 0);
      }
    }
    /**************************************/
    public void updateControlMode(int delta)
    {
      int dual = GameSetup.Controls.fingersUsed;
      if (delta != 0)
      {
        // Toggles the finger count between one and two: 1 becomes 2, 2 becomes 1, and any other
        // stored value maps into that range (0 gives 1, 3 gives 2).
        dual = (dual % 2) + 1;
        if (dual == 1)
        {
          GuiText.pop(GuiText.Text.UseFingers, "One");
        }
        if (dual == 2)
        {
          GuiText.pop(GuiText.Text.UseFingers, "Two");
        }
        Sounds.play(Sound.BfxGongAShort01, 1.0f);
      }
      steering.slides.loadConfiguration(dual);
      // The possibly toggled count is written back so the next call and SteerWheel read the same
      // value.
      GameSetup.Controls.fingersUsed = dual;
      // Gauges are placed relative to the left border's x; the two-finger layout shifts the
      // tachometer 1.75 and the fuel gauge 1.6 further right, and other counts leave them where
      // they are.
      float lw = guiCon.borders.left.transform.localPosition.x;
      if (dual == 1)
      {
        guiCon.tachometer.go.transform.localPosition = new Vector3(lw + 1.710f, -4.0f, 0);
        guiCon.fuelometer.go.transform.localPosition = new Vector3(lw + 4.660f, -5.9f, 0);
      }
      if (dual == 2)
      {
        guiCon.tachometer.go.transform.localPosition = new Vector3(lw + 3.460f, -4.0f, 0);
        guiCon.fuelometer.go.transform.localPosition = new Vector3(lw + 6.260f, -5.9f, 0);
      }
      if (delta != 0)
      {
        // The control home position is saved only after an actual toggle, not when the start-up
        // layout is applied.
        guiCon.mover.saveControlsHome();
      }
    }
    /**************************************/
    private void loadRoadObjects()
    {
      // 12 by 24 fields of the road grid; findQuadAt ignores anything that falls outside them.
      mapper.initialize(12, 24);
      // Unity returns only active objects here, so inactive road pieces are never mapped.
      GameObject[] gos = FindObjectsOfType(typeof(GameObject)) as GameObject[];
      for (int i = 0; i < gos.Length; i++)
      { 
        GameObject go = gos[i];
        if (go.name.StartsWith("RoadS") | go.name.StartsWith("RoadD"))
        {
          mapper.all.roads.Add(gos[i]);
        }
      }
      mapper.mapRoads();
    }
    /**************************************/
    private void loadCarObjects()
    {
      // Requires an active object named Cars; every direct child of it becomes one car.
      carsTm = GameObject.Find("Cars").transform;
      for (int i = 0; i < carsTm.childCount; i++)
      {
        GameObject go = carsTm.GetChild(i).gameObject;
        GameCar container = new GameCar();
        // The container is added whether or not assignment succeeded; assignComponents only logs
        // which type was not found.
        container.assignComponents(go, i);
        cars.Add(container);
      }
    }
    /**************************************/
    private void initCarControllers()
    {
      for (int i = 0; i < cars.Count; i++)
      {
        CarControl carcon = cars[i].cc;
        carcon.start(i);
        carcon.shadows.initSprites(carcon.gob, GameSetup.Grafix.useShadowSprites);
        carcon.setCenterOfMass(comass);
        carcon.goal.arrowCreate(arrowPrefab, createArrowColor(i));
        carcon.goal.arrowShow(arrowsShow);
        carcon.give(mapper, threels);
        // The sub-controller, chosen earlier by assignType, is initialised last, after start,
        // shadows, centre of mass, arrow and mapper are set up.
        carcon.sub.init(carcon);
      }
    }
    /**************************************/
    private Color createArrowColor(int i)
    {
      float crad90 = Mathf.PI * 0.5f;
      // Each channel is a sine of the index shifted a quarter turn from the last and scaled into
      // 0.2 to 1.0; index 0 gives (0.6, 1.0, 0.6) and index 1 about (0.94, 0.82, 0.26), all at
      // alpha 0.7.
      float rc = Mathf.Sin(i                ) * 0.40f + 0.60f;
      float gc = Mathf.Sin(i + crad90 * 1.0f) * 0.40f + 0.60f;
      float bc = Mathf.Sin(i + crad90 * 2.0f) * 0.40f + 0.60f;
      return new Color(rc, gc, bc, 0.70f);
    }
  }
  /******************************************************************************/
  [System.Serializable]
  public class GameCar
  {
    public  CarControl        cc;
    public  DamageControl     dc;
    public  ObjectInfo        oi;
    /**************************************/
    public GameCar()
    {
    }
    /**************************************/
    public void assignComponents(GameObject gob, int index)
    { 
      // assign returns the first type not found, or null when all parts are present and
      // initialised.
      System.Type notf = this.assign(gob, index);
      if (notf != null)
      {
        Debug.LogError("GameCar.assignComponents() Missing: " + notf + " !");
      }
    }
    /**************************************/
    public void checkCondition()
    {
      if (cc.state == CarState.Normal)
      {
        // Breakdown starts only from Normal; a car already Broken is not checked again.
        if (cc.health.broken > 0)
        { 
          trySelfDestruction();
        }
      }
    }
    /**************************************/
    private void trySelfDestruction()
    {
      // Runs only while the nuker is idle; otherwise the broken counter stays set and the next
      // frame's check tries again.
      if (CarNuker.o.phase == CarNuker.Phase.Off)
      {
        // The counter is cleared first so the same breakdown cannot trigger a second sequence,
        // then the engine stops and the state becomes Broken before the nuker starts.
        cc.health.broken = 0;
        cc.sub.engine.makeStop();
        cc.setState(CarState.Broken);
        GuiText.pop(GuiText.Text.CarBroken);
        CarNuker.o.startSequence(this);
      }
    }
    /**************************************/
    private System.Type assign(GameObject go, int index)
    {
      // Components are checked in a fixed order and the first one not found is returned at once,
      // so the later fields stay unassigned.
      cc = go.GetComponent<CarControl>();
      if (cc == null)
      {
        return typeof(CarControl);
      }
      dc = go.GetComponent<DamageControl>();
      if (dc == null)
      {
        return typeof(DamageControl);
      }
      oi = go.GetComponent<ObjectInfo>();
      if (oi == null)
      {
        return typeof(ObjectInfo);
      }
      assignType(go);
      // No Mini, Van or Bus component is reported as CarSubControl, and then damage and info
      // initialisation are skipped.
      if (cc.type == CarType.None)
      {
        return typeof(CarSubControl);
      }
      dc.init();
      oi.init(index);
      return null;
    }
    /**************************************/
    private void assignType(GameObject go)
    {
      // Every type component found is applied in turn, so if several are present the last wins:
      // Bus over Van over Mini.
      cc.type             = CarType.None;
      MiniControl   mini  = go.GetComponent<MiniControl>();
      VanControl    van   = go.GetComponent<VanControl>();
      BusControl    bus   = go.GetComponent<BusControl>();
      if (mini != null)
      {
        cc.sub      = mini;
        cc.type     = CarType.Mini;
      }
      if (van != null)
      {
        cc.sub      = van;
        cc.type     = CarType.Van;
      }
      if (bus != null)
      {
        cc.sub      = bus;
        cc.type     = CarType.Bus;
      }
    }
  }
}
