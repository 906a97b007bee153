/*
 * Boots the game and drives its per-frame loop from one MonoBehaviour, whose Start sets platform
 * flags, initialises static helpers and scene controllers in a fixed order, selects car 0, then
 * requests a pause and opens the start menu. Mode, pause and restart changes are not applied on
 * the spot: GameCon stores them as request flags, and its updateFrame applies them at the start of
 * the next Update. Sim is a five-state machine: warming leads to running, and two cooling steps
 * lead to paused, taking a screenshot and fading the canvas. CarMaster, CarAim and CarSelector
 * keep the player's car, aim distance and selection in static state. CoinPool and GoodPool hold
 * preallocated objects in free and used lists and advance a round-robin cursor over the used list
 * once per frame.
 */
using System.Collections.Generic;
using TCar.Save;
using UnityEngine;

namespace TCar
{
    /// <summary>
    /// Scene root that owns references to every controller and forwards Unity's Awake, Start,
    /// Update and LateUpdate to them in a set order.
    /// </summary>
    public class GameControl : MonoBehaviour
    {
        /// <summary>
        /// Singleton set in Awake, so other scripts can reach it from their own Start or later, but
        /// not reliably from their Awake.
        /// </summary>
        public static GameControl o;

        public TCar.Menu.MenuBehaviour menuCon;
        public CarsControl carsCon;
        public SoundControl audioCon;
        public GuiControl guiCon;
        public GuiDialogs guiDial;
        public CrowdControl crowdCon;
        public SceneDecorator decoCon;
        public CameraControl camCon;
        public SceneControl sceneCon;
        public ScoringControl scoreCon;
        public SmokesControl smokeCon;
        public LightControl lightCon;
        public CoinMaster coinMaster;
        public GoodMaster goodMaster;
        public SparkMaster sparkMaster;
        public BonPopper spawner;
        public CarBreaker breaker;
        public CarNuker nuker;

        /// <summary>
        /// Readonly per-instance values, reached through the singleton o.
        /// </summary>
        public readonly string version = "1.1.5";
        public readonly int startScore = 1000;
        public readonly int reviveCosts = 100;
        public readonly float gravity = 6.54f;

        private void Awake() {
            o = this;
        }
        /// <summary>
        /// The order matters: GuiText and GuiLog are initialised before any controller can pop
        /// text, CarsControl is initialised before the selector reads its car list, the selector's
        /// take(0) must run before camCon.start reads the chosen car, and CoinMaster, GoodMaster
        /// and the other masters come after the cars they follow.
        /// </summary>
        private void Start() {
            detectPlatform();
            setGameGraphics();
            setGameControls();
            setGameAudio();

            // Puts started back to false and mode to InMenu before anything else reads them.
            GameCon.init();
            // Sim.init sets the warming state itself and caches GuiControl.o.canvas, so
            // GuiControl's singleton has to exist before this runs.
            Sim.init(Sim.State.isWarming);
            LayerMasks.init();
            LayerVals.init();
            GuiText.init(GameObject.Find(GamePath.Texter));
            GuiLog.init(GameObject.Find(GamePath.Logger));
            Timing.init();

            // With logLevel 0, the named init calls below run without writing a log line. Raising
            // it above 0 logs each name before its call.
            GameCon.logLevel = 0;
            GameCon.init(audioCon.init, "AudioControl");
            GameCon.init(guiCon.init, "GuiControl");
            GameCon.init(guiDial.init, "GuiDialogs");
            GameCon.init(carsCon.init, "CarsControl");

            GameCon.init(crowdCon.init, "CrowdControl");
            GameCon.init(decoCon.init, "DecoControl");
            GameCon.init(sceneCon.init, "SceneControl");
            GameCon.init(scoreCon.init, "ScoringControl");
            GameCon.init(smokeCon.init, "SmokesControl");
            GameCon.init(lightCon.init, "LightControl");

            Storage.init();

            TCar.Menu.MenuCon.init();
            camCon.init();
            // init(0) sets change to true, but take(0) calls updateIndex(0), which compares 0 with
            // 0 and leaves change false. No inventory wave is triggered by this first selection.
            CarMaster.selector.init(0);
            CarMaster.selector.take(0);
            guiCon.initMover();
            camCon.start(CarMaster.getMyCar());

            coinMaster.init();
            goodMaster.init();
            sparkMaster.init();
            spawner.init();
            breaker.init();
            nuker.init();

            GameCon.started = true;
            // This only sets swapPause. GameCon applies it once Sim reaches running or paused, and
            // from running that starts the cooling sequence into pause.
            GameCon.togglePause();
            SceneControl.o.setGravity(1f);

            guiCon.changeMask(-1, -1, 1);
            // Mode is already InMenu from GameCon.init, so changeMenuMode(1) requests no flip.
            // This call only freezes the main camera and opens the start page.
            GameCon.enterMenu(Menu.PageID.iStart);
        }
        /// <summary>
        /// Timing, pending GameCon requests, menus and cars advance every frame. World simulation
        /// only advances while not pausing. Scoring and GUI text keep updating during pause so
        /// overlays stay live.
        /// </summary>
        private void Update() {
            // The flag is read before GameCon.updateFrame, which may change Sim's state. A toggle
            // applied in this frame therefore affects the gate below only from the next frame on.
            Sim.pausing = Sim.isPausing();

            Timing.updateFrame();
            GameCon.updateFrame();
            TCar.Menu.MenuCon.updateFrame();
            carsCon.updateFrame();
            if (!Sim.pausing) {
                crowdCon.updateFrame();
                sceneCon.updateFrame();
                Smokes.updateFrame();
                ShellMaster.updateFrame();
                CarMaster.updateFrame();
                coinMaster.updateFrame();
                goodMaster.updateFrame();
                SparkMaster.updateFrame();
                spawner.updateFrame();
            }
            Scoring.updateFrame();
            GuiText.updateFrame();
            GuiLog.updateFrame();
            guiCon.frames.updateText();
        }
        private void FixedUpdate() {

        }
        private void LateUpdate() {
            // Uses the pausing value cached in this frame's Update, so camera and scene decoration
            // freeze whenever the menu is open or the sim is in any pausing state.
            bool toSkip = GameCon.mode == GameMode.InMenu | Sim.pausing;
            if (!toSkip) {
                camCon.updateFrame();
                decoCon.updateFrame();
            }
        }
        private void setGameGraphics() {
            GameSetup.Grafix.shaderLevel = SystemInfo.graphicsShaderLevel;
            // Shadow sprites are enabled when any one of the three flags is true: mobile, web
            // player or editor.
            GameSetup.Grafix.useShadowSprites = Application.isMobilePlatform | Application.isWebPlayer | Application.isEditor;
            GameSetup.Grafix.useGroundDecoration = true;
        }
        private void setGameControls() {
            GameSetup.Controls.touchSupport = Input.touchSupported;
            GameSetup.Controls.fingersUsed = 1;
        }
        private void setGameAudio() {
            GameSetup.Audio.disabled = false;
        }
        /// <summary>
        /// Assigns iANDROID unconditionally. No system property is queried.
        /// </summary>
        private void detectPlatform() {
            GameSetup.Basics.platform = Platform.iANDROID;
        }
    }

    /// <summary>
    /// Hierarchy paths passed to GameObject.Find. Start uses Texter and Logger to hand the text and
    /// log dialogs to GuiText and GuiLog.
    /// </summary>
    public class GamePath
    {
        public static string Cameras = "SceneDynamic/Cameras/";
        public static string Shells = "SceneStatic/Shells/";
        public static string GameCon = "GameCon/";

        public static string SkyBox = "SceneDynamic/SkyBox/";
        public static string SkyRing = "SceneDynamic/SkyBox/Ring/";

        public static string Texter = "GamePage/Dialogs/Texter";
        public static string Logger = "GamePage/Dialogs/Logger";
    }

    /// <summary>
    /// Static game mode plus three request flags. The toggle methods only raise a flag, and
    /// updateFrame applies the requests in this order: pause, then mode, then restart. Because each
    /// flag is a bool, repeated requests before the next frame collapse into one change.
    /// </summary>
    public class GameCon {
        public delegate void InitMethod();

        public static bool swapMode;
        public static bool swapPause;
        public static bool restartAll;

        public static GameMode mode;
        public static int logLevel;
        public static bool started = false;

        /// <summary>
        /// Runs one controller's init, logging its name first when logLevel is above 0.
        /// </summary>
        public static void init(InitMethod init, string name) {
            if (logLevel > 0) {
                Debug.Log("GameCon.Init() " + name + "...");
            }
            init();
        }
        public static void init() {
            started = false;
            mode = GameMode.InMenu;
        }
        public static void togglePause() {
            swapPause = true;
        }
        public static void toggleMode() {
            swapMode = true;
        }
        public static void toggleRestartAll() {
            restartAll = true;
        }
        /// <summary>
        /// Skips processEvent entirely when no request is pending.
        /// </summary>
        public static void updateFrame() {
            if (swapMode | swapPause | restartAll) {
                processEvent();
            }
        }
        private static void processEvent() {
            // Precedence reads this as swapPause && (paused | running). A pause request raised
            // while warming or cooling stays pending until the sim settles in one of those two
            // states.
            if (swapPause && Sim.state == Sim.State.isPaused | Sim.state == Sim.State.isRunning) {
                swapPause = false;
                Sim.toggleState();
            }
            // Applied without any state check, so a mode request always flips InGame and InMenu on
            // the next frame.
            if (swapMode) {
                swapMode = false;
                mode = (mode == GameMode.InGame) ? GameMode.InMenu : GameMode.InGame;
            }
            // Reads as restartAll && (InGame & running). A restart stays pending until the player
            // is in game with the sim running, then jumps the camera to its menu spot and opens
            // the start page, which requests the flip to InMenu.
            if (restartAll && mode == GameMode.InGame & Sim.state == Sim.State.isRunning) {
                restartAll = false;
                setCameraToMenu();
                enterMenu(Menu.PageID.iStart);
            }
        }
        private static void setCameraToMenu() {
            CameraControl.o.mainCam.jumpMenuPos();
        }
        /// <summary>
        /// Requests menu mode, freezes the main camera and shows the page. The mode change itself
        /// lands on the next GameCon.updateFrame.
        /// </summary>
        public static void enterMenu(Menu.PageID pid) {
            changeMenuMode(1);
            CameraControl.o.mainCam.freeze = 1;
            TCar.Menu.MenuCon.enterAtPage(pid);
        }
        /// <summary>
        /// Negative dir means leave the menu and positive means enter it. A toggle is requested
        /// only when the current mode is the opposite, and dir 0 does nothing. Example: dir 1 while
        /// InGame sets swapMode, and the next frame switches to InMenu.
        /// </summary>
        public static void changeMenuMode(int dir) {
            if (dir < 0 && mode == GameMode.InMenu) {
                toggleMode();
            }
            if (dir > 0 && mode == GameMode.InGame) {
                toggleMode();
            }
        }
        /// <summary>
        /// Negative dir resumes and positive dir pauses. Each requests a toggle only from the
        /// opposite group: dir -1 in isPaused raises swapPause, which then turns paused into
        /// warming.
        /// </summary>
        public static void changePauseMode(int dir) {
            if (dir < 0 && Sim.isPausing()) {
                togglePause();
            }
            if (dir > 0 && Sim.isResuming()) {
                togglePause();
            }
        }
    }

    /// <summary>
    /// Bit masks for raycasts and filters, built from layer names. anyStructureNotCar is
    /// anyStructure without Car, and anySelectables is a narrower set that includes Car.
    /// </summary>
    public static class LayerMasks {
        public static int onlyGui;
        public static int onlyMenu;
        public static int onlyGismo;

        public static int anyStructure;
        public static int anyStructureNotCar;
        public static int anySelectables;

        public static void init() {
            onlyGui = LayerMask.GetMask("Gui");
            onlyMenu = LayerMask.GetMask("Menu");
            onlyGismo = LayerMask.GetMask("Gismo");

            anyStructure = LayerMask.GetMask("Structure", "Ground", "Street", "Car", "Woods", "Building", "Toy");
            anyStructureNotCar = LayerMask.GetMask("Structure", "Ground", "Street", "Woods", "Building", "Toy");
            anySelectables = LayerMask.GetMask("Structure", "Car", "Woods", "Building");
        }
    }

    public static class LayerVals {
        public static int isGround;

        public static void init() {
            // Stores a layer index, not a mask. NameToLayer returns -1 when no layer has that
            // name.
            isGround = LayerMask.NameToLayer("Ground");
        }
    }

    public class SimControl : MonoBehaviour
    {
    }

    /// <summary>
    /// Pause state machine. Pausing runs isCooling1, then isCooling2, then isPaused. Resuming runs
    /// isWarming, then isRunning. The step functions onStateStarting and onStateStopping carry out
    /// each transition's canvas and time-scale work.
    /// </summary>
    public static class Sim {
        public enum State {
            isWarming,
            isRunning,
            isCooling1,
            isCooling2,
            isPaused
        }
        public static State state;
        /// <summary>
        /// True in the three in-between states (warming, cooling1, cooling2) and false in running
        /// and paused, marking that a step function still has work to do.
        /// </summary>
        public static bool stateChanges;
        /// <summary>
        /// Per-frame snapshot of isPausing(), written by GameControl.Update and read by its
        /// LateUpdate and by the Update gate.
        /// </summary>
        public static bool pausing;
        public static bool resuming;
        private static GuiCanvas canvas;

        /// <summary>
        /// The argument is not read: state is always set to isWarming here. The canvas is cached
        /// for every later transition.
        /// </summary>
        public static void init(State ss) {
            setState(State.isWarming);
            canvas = GuiControl.o.canvas;
        }
        /// <summary>
        /// Only isWarming has a starting step. It moves directly to running in one call, and any
        /// other state passes through unchanged.
        /// </summary>
        public static void onStateStarting() {
            switch (state) {
                case State.isWarming: {
                        enterStateRunning(); break;
                    }
            }
        }
        /// <summary>
        /// Shows game cameras, hides both overlay planes and restores time scale 1. setState pops
        /// the running message before camera control is turned off.
        /// </summary>
        public static void enterStateRunning() {
            canvas.setCameras(1);
            canvas.showPlanes(0, 0);
            canvas.fadeSet(1);
            Timing.setTimeScale(1);
            setState(State.isRunning);
            CameraControl.o.setCanCamera(false);
        }
        /// <summary>
        /// Two-step pause. Cooling1 swaps to the screenshot view and freezes time in one call.
        /// Cooling2 then fades out over repeated calls and only enters isPaused once fadedOut
        /// reports done.
        /// </summary>
        public static void onStateStopping() {
            switch (state) {
                case State.isCooling1: {
                        canvas.setCameras(0);
                        canvas.loadScreenShot();
                        canvas.showPlanes(1, 1);
                        canvas.fadeSet(1);
                        // Time scale 0 freezes time-scaled updates. The fade in cooling2 still
                        // progresses across calls.
                        Timing.setTimeScale(0);
                        setState(State.isCooling2);
                        CameraControl.o.setCanCamera(true);
                        break;
                    }
                case State.isCooling2: {
                        canvas.fadeOut();
                        if (canvas.fadedOut()) {
                            canvas.showPlanes(0, 1);
                            setState(State.isPaused);
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Flips between the two groups: any pausing state restarts at warming, and any resuming
        /// state starts cooling1. The GUI mask's first argument moves -1 or +1 with the direction.
        /// </summary>
        public static void toggleState() {
            GuiControl gc = GameControl.o.guiCon;
            if (isPausing()) {
                setState(State.isWarming);
                gc.changeMask(-1, 0, 0);
            } else {
                setState(State.isCooling1);
                gc.changeMask(+1, 0, 0);
            }
        }
        /// <summary>
        /// Like toggleState, but only in the pause direction and without touching the GUI mask.
        /// Calling it while already pausing does nothing.
        /// </summary>
        public static void triggerStatePause() {
            if (!isPausing()) {
                setState(State.isCooling1);
            }
        }
        public static void triggerStateResume() {
            if (!isResuming()) {
                setState(State.isWarming);
            }
        }
        /// <summary>
        /// isPausing and isResuming split all five states between them, so exactly one returns true
        /// at any time.
        /// </summary>
        public static bool isPausing() {
            return state == State.isPaused | state == State.isCooling1 | state == State.isCooling2;
        }
        public static bool isResuming() {
            return state == State.isWarming | state == State.isRunning;
        }
        /// <summary>
        /// Also shows a head message with argument 1.4f when entering running or cooling2. Warming,
        /// cooling1 and paused change the state silently.
        /// </summary>
        public static void setState(State s) {
            state = s;
            switch (s) {
                case State.isWarming: {
                        stateChanges = true; break;
                    }
                case State.isRunning: {
                        stateChanges = false;
                        GuiText.pop(GuiText.Pos.Head, 1.4f, "Game Running >>");
                        break;
                    }
                case State.isCooling1: {
                        stateChanges = true; break;
                    }
                case State.isCooling2: {
                        stateChanges = true;
                        GuiText.pop(GuiText.Pos.Head, 1.4f, "Game Paused ::");
                        break;
                    }
                case State.isPaused: {
                        stateChanges = false; break;
                    }
            }
        }
    }

    /// <summary>
    /// Static front for the player's car, with aim tracking in caim and selection in selector. Its
    /// per-frame work updates aim states, turns the steering dial icon and starts a goods wave when
    /// the car's inventory has changed.
    /// </summary>
    public class CarMaster
    {
        private static GuiControl gc;
        private static GuiAiming gaim;

        public CarMaster() {
        }
        /// <summary>
        /// Caches the GUI and aiming singletons that animateIconDialog and selectNext read, so it
        /// must run before the first updateFrame.
        /// </summary>
        public static void init() {
            gc = GuiControl.o;
            gaim = GuiAiming.o;
            caim.init();
        }
        public static void updateFrame() {
            caim.updateStates();
            animateIconDialog();
            checkInventory();
        }
        public static void import(SaveSelects o) {
            selector.import(o.saveSeltor);
        }
        /// <summary>
        /// useChange on the store gates the rebuild, so the spawner list is rewritten and one wave
        /// is launched only when the store reports a change.
        /// </summary>
        private static void checkInventory() {
            StoreControl store = getMyCar().cc.store;
            if (store.useChange()) {
                writeSpawnerList(store);
                startBonWave(BonPopper.o.list.items.Count);
            }
        }
        /// <summary>
        /// Adds one entry per dumped unit. Example: dumped counts 2 and 1 for the first two browsed
        /// items give a list of three entries, type0, type0, type1, and startBonWave then receives
        /// 3. Only the first ibrowse.count store slots are read.
        /// </summary>
        private static void writeSpawnerList(StoreControl store) {
            BonPopper.o.list.reset();
            for (int iitem = 0; iitem < store.ibrowse.count; iitem++) {
                for (int count = 0; count < store.items[iitem].dumped; count++) {
                    ItemType itemType = store.items[iitem].icon.type;
                    BonPopper.o.list.add(itemType);
                }
            }
        }
        private static void startBonWave(int count) {
            GameCar myCar = getMyCar();
            Transform tm = myCar.cc.transform;
            // Goods pop from 0.3 above the car's heights.z value, with the car's transform as
            // origin.
            float ht = myCar.oi.heights.z + 0.3f;
            BonPopper.o.newWave(PopType.CarGoods, PopKind.List, PopRun.Atomic, tm, count, 4f, ht);
        }
        /// <summary>
        /// Cycles the aim through the chooser's gismos. The modulo pulls a stored ID back into
        /// range before use. Example: with 3 gismos and gismoID 4, gismo 1 is selected and 2 is
        /// stored for the next call. The gismos array must not be empty.
        /// </summary>
        public static void selectNext() {
            CarControl cc = selector.getMyCar().cc;
            int gismoID = (cc.gismoID % gaim.chooser.gismos.Length);
            ObjectMaster.selectAimGi(gaim.chooser.gismos[gismoID].info);
            ObjectMaster.lockOn(2);
            cc.gismoID = (gismoID + 1) % gaim.chooser.gismos.Length;
        }
        /// <summary>
        /// Returns null, with a warning, when the aimed object is not in the Cars class.
        /// </summary>
        public static CarControl getAimCar() {
            ObjectInfo aoi = ObjectMaster.getMyAimInfo();
            CarControl acon = (aoi.oclass == ObjectClass.Cars) ? (CarControl)aoi.ocon : null;
            if (acon == null) {
                Debug.LogWarning("CarMaster.getAimCar() Aimed Object has no CarController !");
            }
            return acon;
        }
        public static GameCar getMyCar() {
            return selector.getMyCar();
        }
        public static ObjectInfo getMyCarInfo() {
            return selector.getMyCar().oi;
        }
        /// <summary>
        /// Defers to CarSelector.isMyCar, which accepts either the CarMe type or a Cars-class
        /// object whose index matches the selection.
        /// </summary>
        public static bool isMyCar(ObjectInfo oi) {
            return selector.isMyCar(oi);
        }
        public static GameCar getGameCar(int cid) {
            return CarsControl.o.cars[cid];
        }
        public static CarControl getCarCon(int cid) {
            return CarsControl.o.cars[cid].cc;
        }
        public static bool unloadItem(ItemType type) {
            return selector.getMyCar().cc.store.unloadItem(type);
        }
        /// <summary>
        /// Items are loaded into the player's store and pop a loaded or blocked message depending
        /// on the result. Gems always count as collected. Any other group returns false and shows
        /// nothing.
        /// </summary>
        public static bool collectGood(GoodControl gc) {
            bool result = false;
            if (gc.group == GoodGroup.Items) {
                result = selector.getMyCar().cc.store.loadGood(gc);
                if (result) {
                    GuiText.pop(GuiText.Text.ItemLoaded, gc.label);
                }
                if (!result) {
                    GuiText.pop(GuiText.Text.ItemBlocked, gc.label);
                }
            }
            if (gc.group == GoodGroup.Gems) {
                result = true;
                GuiText.pop(GuiText.Text.GoodCollected, gc.label);
            }
            return result;
        }
        /// <summary>
        /// Rotates the dial symbol by the normalised turn. Example: turn speed 0.5, auto turn 0 and
        /// limit.y 1 give t 0.5, which is -45 degrees around z.
        /// </summary>
        private static void animateIconDialog() {
            if (ObjectMaster.selector.isMyCar) {
                CarControl acon = selector.getMyCar().cc;
                float t = (acon.motion.turn.speed + acon.actions.turnAuto) / acon.motion.turn.limit.y;
                gc.icons.dial.symG1.transform.eulerAngles = new Vector3(0, 0, -t * 90f);
            }
        }
        /// <summary>
        /// Static instances created on type initialisation, so they exist before init or any Start
        /// code touches them.
        /// </summary>
        public static CarAim caim = new CarAim();
        public static CarSelector selector = new CarSelector();
    }

    /// <summary>
    /// Classifies the aimed object relative to the player's car as itself, near or far, and records
    /// transitions between frames.
    /// </summary>
    public class CarAim
    {
        public CarAimPos pos;
        public CarAimPos pos0;

        /// <summary>
        /// Latched flags: updateStates only ever sets them to true. Only init and import clear
        /// them, so whatever reads them must reset them itself.
        /// </summary>
        public bool change, enters, leaves;

        public CarAim() {
        }
        public void init() {
            pos = CarAimPos.None;
            pos0 = CarAimPos.None;
            change = false;
            enters = false;
            leaves = false;
        }
        public void import(SaveAim o) {
            pos = o.pos;
            pos0 = o.pos0;
            change = o.change;
            enters = o.enters;
            leaves = o.leaves;
        }
        /// <summary>
        /// Does nothing, apart from logging, if either info is missing. Otherwise it compares the
        /// new position class with last frame's pos0 to detect a transition.
        /// </summary>
        public void updateStates() {
            ObjectInfo aoi = ObjectMaster.getMyAimInfo();
            ObjectInfo moi = CarMaster.getMyCarInfo();

            if (!assumption(aoi, moi))
                return;

            bool sameObject = aoi.oclass == moi.oclass & aoi.index == moi.index;
            int newPos = 0;

            if (sameObject) {
                pos = CarAimPos.isMe;
                newPos = 2;
            } else {
                // The gap is the distance between centres minus both radii. Example: centres 5
                // apart with radii 1 and 1.5 give 2.5, which is not under 2, so the result is
                // isFar.
                float far = Vector3.Distance(moi.gob.transform.position, aoi.gob.transform.position);
                float rest = far - moi.radius - aoi.radius;
                bool isNear = rest < 2f;

                if (isNear) {
                    pos = CarAimPos.isNear;
                    newPos = 2;
                } else {
                    pos = CarAimPos.isFar;
                    newPos = 1;
                }
            }

            // Entering means becoming isMe or isNear (newPos 2), and leaving means becoming isFar
            // (newPos 1). When nothing changed, the ObjectMaster reaimed flag is cleared.
            if (pos != pos0) {
                change = true;
                if (newPos == 1) leaves = true;
                if (newPos == 2) enters = true;
            } else ObjectMaster.reaimed = false;

            pos0 = pos;
        }
        /// <summary>
        /// Returns true only when both infos are non-null, and logs an error otherwise.
        /// </summary>
        private bool assumption(ObjectInfo oi1, ObjectInfo oi2) {
            if (oi1 != null & oi2 != null) {
                return true;
            }
            Debug.LogError("CarMaster.MyCar() Some ObjectInfo is null !");
            return false;
        }
    }

    /// <summary>
    /// Tracks which car in CarsControl's list the player controls, with index0 holding the previous
    /// index and change telling whether the last step moved.
    /// </summary>
    public class CarSelector
    {
        public int index;
        public int index0;

        public bool change;

        public GameCar myCar;

        private List<GameCar> cars;

        public CarSelector() {
        }
        /// <summary>
        /// Must run after CarsControl has built its car list, because the list reference is cached
        /// here and later take and updateIndex calls read it.
        /// </summary>
        public void init(int indexStart) {
            index = indexStart;
            index0 = indexStart;
            change = true;
            cars = CarsControl.o.cars;
        }
        /// <summary>
        /// take(0) runs updateIndex(0), which sets index0 to index and change to false. Only the
        /// imported index outlasts the call.
        /// </summary>
        public void import(SaveSeltor o) {
            index = o.index;
            index0 = o.index0;
            change = o.change;
            take(0);
        }
        /// <summary>
        /// Switches control to the car at the stepped index, aims and names it, unlocks the aim and
        /// points the main camera at it. Each car's taken flag is set from an index comparison, and
        /// every car's four side windows get its normal window color.
        /// </summary>
        public void take(int delta) {
            updateIndex(delta);
            myCar = cars[index];
            ObjectMaster.updateCurNames(1, myCar.cc.screenName);
            ObjectMaster.selectAimOi(myCar.oi);
            ObjectMaster.lockOff();

            for (int k = 0; k < cars.Count; k++) {
                CarControl cc = cars[k].cc;
                cc.taken = (cc.index == index);
                cc.window.left.material.color = cc.window.normal.material.color;
                cc.window.right.material.color = cc.window.normal.material.color;
                cc.window.front.material.color = cc.window.normal.material.color;
                cc.window.back.material.color = cc.window.normal.material.color;
            }
            CameraControl.o.mainCam.setTarget(myCar);
            // Resetting gismoID makes the next selectNext start from the first gismo.
            myCar.cc.gismoID = 0;
        }
        public GameCar getMyCar() {
            return myCar;
        }
        public bool isMyCar(ObjectInfo oi) {
            if (oi != null) {
                if (oi.otype == ObjectType.CarMe) {
                    return true;
                }
                if (oi.oclass == ObjectClass.Cars & oi.index == index) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Read-and-clear: returns the pending change once, and later calls return false until
        /// another take moves the index.
        /// </summary>
        public bool useChange() {
            bool result = change;
            change = false;
            return result;
        }
        private void updateIndex(int delta) {
            index0 = index;
            // Wraps forward. Example: 4 cars, index 3 and delta 1 give 0. C# % keeps the sign, so
            // the result stays in range only while index + delta is not negative.
            index = (index + delta) % cars.Count;
            change = (index != index0);
        }
    }

    /// <summary>
    /// Owns the coin lab (template coins), the coin pool and the road router, and exposes itself
    /// through cm for the pool's setup.
    /// </summary>
    public class CoinMaster : MonoBehaviour
    {
        public RoadMapper mapper;
        public RoadRouter router;
        public CoinLab lab;
        public CoinPool pool;

        public Sound[] pings;

        public static CoinMaster cm;

        private void Awake() {
            cm = this;
        }
        /// <summary>
        /// The lab must load before the pool, because CoinPool.init instantiates from
        /// cm.lab.coin05.
        /// </summary>
        public void init() {
            lab.init(transform);
            pool.init(transform);
            router.init(transform);

            // Candidate sounds for coin pickup pings. They are replaced on every init call.
            pings = new Sound[] { Sound.CoinPing02, Sound.CoinPing03, Sound.CoinPing06, Sound.CoinPing07 };
        }
        public void updateFrame() {
            GameCar myCar = CarMaster.getMyCar();
            pool.updateFrame(myCar.cc.gob);
        }
    }

    /// <summary>
    /// Preallocated coins split between free and used lists. Each frame every used coin is updated,
    /// and one coin under a round-robin cursor is processed against the player's car object.
    /// </summary>
    [System.Serializable]
    public class CoinPool
    {
        public float startCharge;
        public float rangeCharge;
        public float rangeSurvive;

        public CoinPoolShow show;

        public Bons<CoinControl> coins;

        public static CoinPool o;

        public int size = 100;

        /// <summary>
        /// Unity's serializer creates this object, so o points at the most recently constructed
        /// instance.
        /// </summary>
        public CoinPool() {
            o = this;
        }
        /// <summary>
        /// Every slot is filled with a clone of the golden lab coin, inactive and Free. Example:
        /// the default size 100 gives 100 coins.
        /// </summary>
        public void init(Transform tm) {
            coins = new Bons<CoinControl>();
            coins.init(tm.Find("Pool"), size);

            for (int i = 0; i < size; i++) {
                coins.fill(i, createCoin(i, CoinMaster.cm.lab.coin05.gameObject));
            }
        }
        /// <summary>
        /// Rebuilds both lists from saved entries in saved order. Entries are matched by index to
        /// the existing pooled objects, so no coin is created or destroyed. Each saved index must
        /// lie within the pool size.
        /// </summary>
        public void import(SaveCoinPool o) {
            coins.free.Clear();
            coins.used.Clear();

            for (int i = 0; i < o.freeCoins.coins.Length; i++) {
                SaveCoin sc = o.freeCoins.coins[i];
                CoinControl cc = coins.items[sc.index];
                cc.import(sc);
                coins.free.AddLast(cc);
            }
            for (int i = 0; i < o.usedCoins.coins.Length; i++) {
                SaveCoin sc = o.usedCoins.coins[i];
                CoinControl cc = coins.items[sc.index];
                cc.import(sc);
                coins.used.AddLast(cc);
            }
        }
        public void updateFrame(GameObject source) {
            processCoins();
            manageCoins(source);
        }
        /// <summary>
        /// The inspector counts are taken before this frame's updates, so frees made in this pass
        /// show up next frame.
        /// </summary>
        private void processCoins() {
            show.freeCoinCount = coins.free.Count;
            show.usedCoinCount = coins.used.Count;

            for (LinkedListNode<CoinControl> node = coins.used.First; node != null; node = node.Next) {
                node.Value.update(Timing.dtime);
                if (node.Value.state == CoinState.Free) {
                    coins.freeOne(node.Value);
                }
            }
        }
        /// <summary>
        /// Handles at most one used coin per frame. When the cursor runs off the end, that frame
        /// only rewinds it to the head. Example: with 3 used coins they are handled on three
        /// consecutive frames, and the fourth frame rewinds.
        /// </summary>
        private void manageCoins(GameObject source) {
            if (coins.node != null) {
                show.cleanCoinIndex = coins.node.Value.index;
                coins.node.Value.process(source);
                coins.node = coins.node.Next;
            } else {
                show.cleanCoinIndex = -1;
                coins.node = coins.used.First;
            }
        }
        /// <summary>
        /// Names are one-based and zero-padded: index 0 becomes "c001" and index 99 becomes "c100".
        /// </summary>
        private CoinControl createCoin(int index, GameObject prefab) {
            GameObject o = Object.Instantiate(prefab);
            o.name = "c" + (index + 1).ToString("000");
            o.transform.parent = coins.transform;
            CoinControl cc;
            cc = o.GetComponent<CoinControl>();
            cc.init(index);
            cc.gob.SetActive(false);
            cc.state = CoinState.Free;
            return cc;
        }
    }

    /// <summary>
    /// Inspector-visible mirror of the pool. cleanCoinIndex is -1 on frames when the cursor is
    /// rewinding.
    /// </summary>
    [System.Serializable]
    public class CoinPoolShow {
        public int freeCoinCount;
        public int usedCoinCount;
        public int cleanCoinIndex = -1;
    }

    /// <summary>
    /// Template coins found under the "Lab" child, each initialised with index -1, outside the
    /// pool's numbering.
    /// </summary>
    [System.Serializable]
    public class CoinLab
    {
        public CoinControl coin02, coin03, coin05;

        private Transform lab;

        public void init(Transform tm) {
            lab = tm.Find("Lab");

            load(ref coin02, "Coin021");
            load(ref coin03, "Coin031");
            load(ref coin05, "Coin051");
        }
        private void load(ref CoinControl cc, string nameGo) {
            cc = lab.Find(nameGo).gameObject.GetComponent<CoinControl>();
            cc.init(-1);
        }
        /// <summary>
        /// Copper maps to coin02, Silver to coin03 and Golden to coin05. Any other type returns
        /// null.
        /// </summary>
        public CoinControl getCoin(CoinType type) {
            CoinControl cc = null;

            if (type == CoinType.Copper) {
                cc = coin02;
            }
            if (type == CoinType.Silver) {
                cc = coin03;
            }
            if (type == CoinType.Golden) {
                cc = coin05;
            }
            return cc;
        }
        public CoinControl getAnyCoin() {
            return getCoin(anyType());
        }
        private CoinType anyType() {
            // The integer Range excludes its maximum, so typ is 1, 2 or 3 with equal chance.
            // Golden, Silver and Copper each come up a third of the time, and the None return
            // below is never reached.
            int typ = UnityEngine.Random.Range(1, 4);

            if (typ == 1) {
                return CoinType.Golden;
            }
            if (typ == 2) {
                return CoinType.Silver;
            }
            if (typ == 3) {
                return CoinType.Copper;
            }
            return CoinType.None;
        }
    }

    /// <summary>
    /// Counterpart of CoinMaster for goods: loads the lab, then the pool, then the router, and
    /// updates the pool every frame.
    /// </summary>
    public class GoodMaster : MonoBehaviour
    {
        public UnityEngine.Camera mainCamera;

        public RoadMapper mapper;
        public RoadRouter router;
        public GoodLab lab;
        public GoodPool pool;

        public static GoodMaster gm;

        private void Awake() {
            gm = this;
        }
        public void init() {
            lab.init(transform);
            pool.init(transform);
            router.init(transform);
        }
        public void updateFrame() {
            pool.updateFrame();
        }
    }

    /// <summary>
    /// Pool of 32 goods by default, cloned from the lab's template and managed like the coin pool.
    /// </summary>
    [System.Serializable]
    public class GoodPool
    {
        public Bons<GoodControl> goods;

        public static GoodPool o;

        public int size = 32;

        public GoodPool() {
            o = this;
        }
        public void init(Transform tm) {
            goods = new Bons<GoodControl>();
            goods.init(tm.Find("Pool"), size);

            for (int i = 0; i < size; i++) {
                goods.fill(i, createGood(i, GoodMaster.gm.lab.template.gameObject));
            }
        }
        /// <summary>
        /// Restores free and used membership by saved index onto the existing objects, in saved
        /// order.
        /// </summary>
        public void import(SaveGoodPool o) {
            goods.free.Clear();
            goods.used.Clear();

            for (int i = 0; i < o.freeGoods.goods.Length; i++) {
                SaveGood sg = o.freeGoods.goods[i];
                GoodControl gc = goods.items[sg.index];
                gc.import(sg);
                goods.free.AddLast(gc);
            }
            for (int i = 0; i < o.usedGoods.goods.Length; i++) {
                SaveGood sg = o.usedGoods.goods[i];
                GoodControl gc = goods.items[sg.index];
                gc.import(sg);
                goods.used.AddLast(gc);
            }
        }
        public void updateFrame() {
            processGoods();
            manageGoods();
        }
        private void processGoods() {
            for (LinkedListNode<GoodControl> node = goods.used.First; node != null; node = node.Next) {
                node.Value.update(Timing.dtime);
                if (node.Value.state == GoodState.Free) {
                    goods.freeOne(node.Value);
                }
            }
        }
        /// <summary>
        /// Only advances the round-robin cursor. No per-good work is done at the cursor here.
        /// </summary>
        private void manageGoods() {
            if (goods.node != null) {
                goods.node = goods.node.Next;
            } else {
                goods.node = goods.used.First;
            }
        }
        /// <summary>
        /// Names follow the coin scheme with a "g" prefix: index 0 becomes "g001".
        /// </summary>
        private GoodControl createGood(int index, GameObject prefab) {
            GameObject o = Object.Instantiate(prefab);
            o.name = "g" + (index + 1).ToString("000");
            o.transform.parent = goods.transform;
            GoodControl gc;
            gc = o.GetComponent<GoodControl>();
            gc.init(index);
            gc.gob.SetActive(false);
            gc.state = GoodState.Free;
            return gc;
        }
    }

    /// <summary>
    /// Template goods found under the "Lab" child: one shared clone template plus one prototype per
    /// item and gem, each initialised with index -1.
    /// </summary>
    [System.Serializable]
    public class GoodLab
    {
        public GoodControl template;

        public GoodControl itemArmor;
        public GoodControl itemSword;
        public GoodControl itemWand;
        public GoodControl itemAxe;
        public GoodControl itemGold;
        public GoodControl itemHelmet;
        public GoodControl itemScroll;
        public GoodControl itemHeart;
        public GoodControl itemLamp;
        public GoodControl itemHat;
        public GoodControl itemShield;
        public GoodControl gemDiamond;
        public GoodControl gemStar5;
 
        private Transform lab;

        public void init(Transform tm) {
            lab = tm.Find("Lab");

            load(ref template, "Template");

            load(ref itemArmor, "ItemArmor");
            load(ref itemSword, "ItemSword");
            load(ref itemWand, "ItemWand");
            load(ref itemAxe, "ItemAxe");
            load(ref itemGold, "ItemGold");
            load(ref itemHelmet, "ItemHelmet");
            load(ref itemScroll, "ItemScroll");
            load(ref itemHeart, "ItemHeart");
            load(ref itemLamp, "ItemLamp");
            load(ref itemHat, "ItemHat");
            load(ref itemShield, "ItemShield");
            load(ref gemDiamond, "GemDiamond");
            load(ref gemStar5, "GemStar5");
        }
        private void load(ref GoodControl gc, string nameGo) {
            gc = lab.Find(nameGo).gameObject.GetComponent<GoodControl>();
            gc.init(-1);
        }
        public GoodControl getAnyGood() {
            return getGood(anyType());
        }
        private GoodType anyType() {
            // Picks a category first, with items and gems at one half each. An item is then one of
            // 11, so each item has a 1/22 chance (about 4.5%), while each of the two gems has a
            // 1/4 chance.
            int cat = UnityEngine.Random.Range(1, 3);
            if (cat == 1) {
                int typ = UnityEngine.Random.Range(1, 12);
                if (typ == 1) {
                    return GoodType.ItemArmor;
                }
                if (typ == 2) {
                    return GoodType.ItemSword;
                }
                if (typ == 3) {
                    return GoodType.ItemWand;
                }
                if (typ == 4) {
                    return GoodType.ItemAxe;
                }
                if (typ == 5) {
                    return GoodType.ItemGold;
                }
                if (typ == 6) {
                    return GoodType.ItemHelmet;
                }
                if (typ == 7) {
                    return GoodType.ItemScroll;
                }
                if (typ == 8) {
                    return GoodType.ItemHeart;
                }
                if (typ == 9) {
                    return GoodType.ItemLamp;
                }
                if (typ == 10) {
                    return GoodType.ItemHat;
                }
                if (typ == 11) {
                    return GoodType.ItemShield;
                }
            }
            if (cat == 2) {
                int typ = UnityEngine.Random.Range(1, 3);
                if (typ == 1) {
                    return GoodType.GemDiamond;
                }
                if (typ == 2) {
                    return GoodType.GemStar5;
                }
            }
            return GoodType.None;
        }
        /// <summary>
        /// Maps each GoodType to its prototype, and anything else, including None, to null.
        /// </summary>
        public GoodControl getGood(GoodType gt) {
            GoodControl gc = null;

            if (gt == GoodType.ItemArmor) {
                gc = itemArmor;
            }
            if (gt == GoodType.ItemSword) {
                gc = itemSword;
            }
            if (gt == GoodType.ItemWand) {
                gc = itemWand;
            }
            if (gt == GoodType.ItemAxe) {
                gc = itemAxe;
            }
            if (gt == GoodType.ItemGold) {
                gc = itemGold;
            }
            if (gt == GoodType.ItemHelmet) {
                gc = itemHelmet;
            }
            if (gt == GoodType.ItemScroll) {
                gc = itemScroll;
            }
            if (gt == GoodType.ItemHeart) {
                gc = itemHeart;
            }
            if (gt == GoodType.ItemLamp) {
                gc = itemLamp;
            }
            if (gt == GoodType.ItemHat) {
                gc = itemHat;
            }
            if (gt == GoodType.ItemShield) {
                gc = itemShield;
            }
            if (gt == GoodType.GemDiamond) {
                gc = gemDiamond;
            }
            if (gt == GoodType.GemStar5) {
                gc = gemStar5;
            }
            return gc;
        }
        /// <summary>
        /// Maps inventory item types to their item prototypes. No ItemType maps to a gem, and any
        /// unlisted type returns null.
        /// </summary>
        public GoodControl getGood(ItemType it) {
            if (it == ItemType.LightArmour) {
                return itemArmor;
            }
            if (it == ItemType.ShortSword) {
                return itemSword;
            }
            if (it == ItemType.MagicWand) {
                return itemWand;
            }
            if (it == ItemType.SmallAxe) {
                return itemAxe;
            }
            if (it == ItemType.GoldStone) {
                return itemGold;
            }
            if (it == ItemType.VikingHelmet) {
                return itemHelmet;
            }
            if (it == ItemType.MagicScroll) {
                return itemScroll;
            }
            if (it == ItemType.HeartStone) {
                return itemHeart;
            }
            if (it == ItemType.MagicLamp) {
                return itemLamp;
            }
            if (it == ItemType.WesternHat) {
                return itemHat;
            }
            if (it == ItemType.KnightShield) {
                return itemShield;
            }
            return null;
        }
    }

}
