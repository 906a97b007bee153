// The scene, built in code as Unity would load it: the objects the scripts look up,
// with blank art (empty sprites, materials and meshes). Everything is made under inactive roots, the
// serialized fields are wired, then the roots are activated so that every Awake runs after its fields are set.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TCar;
using TCar.Menu;
using UnityEngine;

namespace TCar.Play
{
    /// <summary>
    /// Builds the game's object tree in code, keyed by slash paths. `build` must run before any
    /// helper, because it creates `made` and `roots`; calling `at` first would hit a null
    /// dictionary. Each build step fills one area of the tree, and the last step wires
    /// `GameControl` to components that the earlier steps added.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Every object `at` has made, keyed by its full path as written. "A/B" and "A//B" are
        /// different keys. Calls on the same path reach the same object, so several `add&lt;T&gt;`
        /// calls on one path stack components on it.
        /// </summary>
        static Dictionary<string, GameObject> made;
        /// <summary>
        /// Top-level objects in the order they were made. `build` walks this list at the end to
        /// switch them on.
        /// </summary>
        static List<GameObject> roots;

        // ---- helpers ------------------------------------------------------------------------------

        // The object at path ("Root/A/B"), made with its missing parents; roots are made inactive.
        public static GameObject at(string path)
        {
            // Repeated paths return the existing object unchanged. A position set earlier stays
            // until `at(path, x, y, z)` overwrites it.
            if (made.TryGetValue(path, out GameObject go)) return go;
            // For a root, `LastIndexOf` is -1, so `Substring(0)` keeps the whole name. For
            // "Cars/Bus/Complex", i = 8, giving the name "Complex" and the parent path "Cars/Bus".
            int i = path.LastIndexOf('/');
            go = new GameObject(path.Substring(i + 1));
            // Only roots go into `roots`. Children inherit the inactive state from them until
            // `build` activates the list.
            if (i < 0) { go.SetActive(false); roots.Add(go); }
            else
            {
                // The recursion makes and registers each missing ancestor first, from the top
                // down. So "Cars/Bus/Complex" also creates "Cars" and "Cars/Bus" when they are
                // absent.
                go.transform.parent = at(path.Substring(0, i)).transform;
                // Attaching through `transform.parent` keeps the world pose. These three resets
                // put the child at its parent's origin, unrotated and unscaled, so later `at(path,
                // x, y, z)` values are read as local offsets.
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
            }
            // The object is registered only after its parent chain exists, so a failed parent
            // lookup never leaves a half-made entry.
            made[path] = go;
            return go;
        }

        static GameObject at(string path, float x, float y, float z)
        {
            GameObject go = at(path);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        static T add<T>(string path) where T : Component => at(path).AddComponent<T>();
        /// <summary>
        /// Deactivates the object itself. Anything made under it later is inactive in the hierarchy
        /// too, as with the coin and good lab templates and the menu blend icon.
        /// </summary>
        static GameObject off(string path) { GameObject go = at(path); go.SetActive(false); return go; }
        static int layer(string name) => LayerMask.NameToLayer(name);

        /// <summary>
        /// Sets the layer on the whole subtree. Enumerating a `Transform` yields only its direct
        /// children, and the recursion reaches deeper levels. Children added after this call keep
        /// their own layer.
        /// </summary>
        static void setLayer(GameObject go, int l)
        {
            go.layer = l;
            foreach (Transform t in go.transform) setLayer(t.gameObject, l);
        }

        /// <summary>
        /// Adds a `TextMesh` and a `MeshRenderer` to the same object. While the text stays empty,
        /// `Player.printTexts` records it but prints nothing, so only later non-empty changes
        /// appear in the output.
        /// </summary>
        static TextMesh text(string path, string s = "")
        {
            TextMesh tm = add<TextMesh>(path);
            tm.text = s;
            tm.characterSize = 0.1f;
            add<MeshRenderer>(path);
            return tm;
        }

        // a text with a child shadow text (liners, lines)
        static TextMesh liner(string path, string s = "", string shadow = "shadow")
        {
            // The parent text and its shadow child start with the same string. `Player.printTexts`
            // skips names beginning with "sh", so children named "shadow" or "shade" never print
            // and only the parent line does.
            TextMesh tm = text(path, s);
            text(path + "/" + shadow, s);
            return tm;
        }

        static SpriteRenderer sprite(string path)
        {
            SpriteRenderer sr = add<SpriteRenderer>(path);
            sr.sprite = new Sprite();
            return sr;
        }

        static MeshRenderer mesh(string path, Mesh m = null)
        {
            // Blank art: a material with a null shader and, unless a mesh is passed in as the
            // torus is, a new empty mesh on a `MeshFilter`.
            MeshRenderer mr = add<MeshRenderer>(path);
            mr.sharedMaterial = new Material((Shader)null);
            add<MeshFilter>(path).sharedMesh = m ?? new Mesh();
            return mr;
        }

        /// <summary>
        /// Passing null for the layer name or tag leaves that property as it is. The collider and
        /// the layer or tag land on the same memoized object at `path`.
        /// </summary>
        static BoxCollider box(string path, string layerName, string tag, Vector3 size)
        {
            BoxCollider bc = add<BoxCollider>(path);
            bc.size = size;
            GameObject go = at(path);
            if (layerName != null) go.layer = layer(layerName);
            if (tag != null) go.tag = tag;
            return bc;
        }

        static ButtonInfo button(string path, string tag, ButtonType type, int id = 0)
        {
            // A default 0.8 box is added only when the object has no collider yet. `node` adds a
            // sphere, and the panel and bubble buttons add capsules, before calling here, so those
            // keep their own shape.
            if (at(path).GetComponent<Collider>() == null) box(path, null, tag, new Vector3(0.8f, 0.8f, 0.1f));
            // The tag is set on every call, because `box` sets it only when it made the box
            // itself.
            at(path).tag = tag;
            ButtonInfo bi = add<ButtonInfo>(path);
            bi.type = type;
            bi.id = id;
            // `nam` takes the last path segment. For example, every area button gets "PushOn" and
            // the panel buttons get "Body", "Left" and so on.
            bi.nam = at(path).name;
            return bi;
        }

        /// <summary>
        /// An array of n blank sprites. The health gauge asks for 7 gear sprites and 1 body sprite.
        /// </summary>
        static Sprite[] sprites(int n)
        {
            Sprite[] s = new Sprite[n];
            for (int i = 0; i < n; i++) s[i] = new Sprite();
            return s;
        }

        static Camera camera(string path, bool ortho)
        {
            Camera c = add<Camera>(path);
            c.orthographic = ortho;
            return c;
        }

        // ---- the scene ----------------------------------------------------------------------------

        public static void build()
        {
            // A fresh dictionary and list on every call, so a second `build` makes a whole new set
            // of objects instead of finding the old ones.
            made = new Dictionary<string, GameObject>();
            roots = new List<GameObject>();

            // cameras: the world's main and sky cameras, the GUI camera (orthographic, 10 units high) far aside
            Camera mainCam = camera("SceneDynamic/Cameras/Main", false);
            // Under "SceneDynamic/Cameras", which stays at the origin, this puts the main camera 3
            // up and 8 behind the Mini's start at (0, 0, 0).
            at("SceneDynamic/Cameras/Main", 0, 3, -8);
            Camera skyCam = camera("SceneDynamic/Cameras/Sky", false);
            Camera guiCam = camera("GamePage/Camera", true);
            // With an orthographic size of 5, the GUI camera sees 10 units of height. On the 800 x
            // 480 screen that `Player` sets, the width is 10 * 800 / 480 ≈ 16.7 units, so x runs
            // to about ±8.3. This fits the icon columns at ±7.5 and the borders at ±8.
            guiCam.orthographicSize = 5;
            // `Player.cameraFor` casts rays only as far as `farClipPlane`. At 20, the GUI rays
            // reach the HUD at z 1 and the canvas at z 5, and stop well short of anything else.
            guiCam.farClipPlane = 20;
            add<GuiCamera>("GamePage/Camera");
            // GamePage sits at x 5000, far beyond the ground's x range of -60 to 60. Rays from the
            // GUI camera meet only GUI objects, and the world cameras do not see the HUD.
            at("GamePage").transform.position = new Vector3(5000, 0, 0);

            // The order matters. Items must exist before cars stock cargo and before the goods
            // look items up. `buildHud` adds the `GuiDialogs` and `GuiChatroom` that
            // `buildDialogs` fetches. `buildMasters` uses `cars.mapper`. `buildControl` reads
            // components from every earlier step.
            buildWorld();
            buildObjects();
            CarsControl cars = buildCars(mainCam, guiCam);
            GuiControl gui = buildHud(mainCam, skyCam, guiCam);
            GuiDialogs dia = buildDialogs(mainCam, guiCam);
            // The HUD and the dialogs are handed to `CarsControl` only now, since they are built
            // after the cars.
            cars.guiCon = gui;
            cars.guiDia = dia;
            buildMenu();
            buildSounds();
            buildMasters(mainCam, guiCam, cars);
            buildControl(cars, gui, dia);

            // The "Prefabs" root stays inactive. The arrow, gismo, prize, ball and cloud templates
            // under it are never shown from there.
            foreach (GameObject r in roots.ToArray()) if (r.name != "Prefabs") r.SetActive(true);
        }

        // ground, roads, houses, trees, stations, stop lights, crowd, decorations, scene toys, lights
        static void buildWorld()
        {
            // The ground box is 120 x 1 x 240, centred 0.5 below zero at z 60. Its top is y 0, and
            // it spans x -60 to 60 and z -60 to 180.
            box("SceneStatic/Ground", "Ground", null, new Vector3(120, 1, 240));
            at("SceneStatic/Ground", 0, -0.5f, 60);
            // the roads, in pieces of 5 m (a piece's forward is its direction): a ring round x in [-25, 25], z in [-15, 65]
            // with the road along z at x = 0 as its middle bar. The goal arrow takes the piece nearest a point 5 m ahead
            // of the car, or 1.25 m left or right of it for a turn, among the roads mapped to that point's 10 m cell: the
            // corners and the middles of the two T-crossings are left open, so there the nearest piece ahead or on the
            // turning side lies on the next road, and the ring's sides run along cell middles, where both are mapped.
            for (int z = -10; z <= 60; z += 5)
                for (int x = -25; x <= 25; x += 25) road("RoadS", x, z, 0);
            // The first loop makes 15 pieces along z (-10 to 60) at each of x -25, 0 and 25, which
            // is 45 "RoadS" pieces at yaw 0. The second makes 8 x values (±5 to ±20) on two rows,
            // z -15 and 65, which is 16 "RoadD" pieces at yaw 90.
            for (int x = -20; x <= 20; x += 5)
                if (x != 0) { road("RoadD", x, -15, 90); road("RoadD", x, 65, 90); }

            // bus stations on the door side (+x) of the Bus's straight lane (x = 8), and a gas station
            for (int i = 0; i < 2; i++)
            {
                // Each stop's 4 x 2 x 4 trigger spans x 8.5 to 12.5, at z 20 and z 50. The Bus,
                // 2.2 wide at x 8, reaches x 9.1, so its door side overlaps the trigger by 0.6.
                string p = "SceneStatic/BusStations/BusStop" + i;
                add<BusStationControl>(p);
                box(p, null, null, new Vector3(4, 2, 4)).isTrigger = true;
                at(p, 10.5f, 1, 20 + i * 30);
            }
            // The gas station at (-20, 1, 60) lies inside the ring near its far left corner, with
            // a trigger of the same size as a bus stop's.
            string g = "SceneStatic/GasStations/GasStation0";
            add<GasStationControl>(g);
            box(g, null, null, new Vector3(4, 2, 4)).isTrigger = true;
            at(g, -20, 1, 60);

            // SceneControl with its stop lights and toys
            add<SceneControl>("Scene");
            for (int i = 0; i < 2; i++)
            {
                // Two stop lights beside the middle road at x 3, at z 25 and 35. Each has Red,
                // Yellow and Green lamp meshes as children.
                string p = "Scene/StopLights/StopLight" + i;
                add<StopLightControl>(p);
                at(p, 3, 0, 25 + i * 10);
                foreach (string lamp in new[] { "Red", "Yellow", "Green" }) mesh(p + "/" + lamp);
            }
            // The see-saw and wheel parts are kinematic, so physics does not move them, and they
            // are placed at (30, 0, 100), outside the ring.
            foreach (string p in new[] { "Scene/SeeSaw/Roll", "Scene/SeeSaw/Plank", "Scene/PlexRing/Wheel" })
            {
                add<Rigidbody>(p).isKinematic = true;
                at(p, 30, 0, 100);
            }

            // the crowd: two guys near the first bus stop, their pivot at the hips (rig joints)
            add<CrowdControl>("Crowd");
            for (int i = 0; i < 2; i++)
            {
                // The guys stand at x 13.5, z 21 and 23, with the hip pivot at 0.9. Their 1.6-high
                // box, centred on the pivot, spans y 0.1 to 1.7. They are about 1 m beyond the +x
                // rim of stop 0's trigger.
                string p = "Crowd/Guy" + i;
                at(p, 13.5f, 0.9f, 21 + i * 2);
                GuyControl guy = add<GuyControl>(p);
                guy.id = i;
                add<Rigidbody>(p).isKinematic = true;
                box(p, null, "Guy", new Vector3(0.4f, 1.6f, 0.4f));
                foreach (string part in new[] { "Neck0/Head0", "Arm1/Arm11", "Arm2/Arm22", "Leg1/Leg11", "Leg2/Leg22" }) mesh(p + "/" + part);
            }

            // decorations
            add<SceneDecorator>("Decor");
            // Two flower meshes at (-5, 0, 5) and (-5, 0, 10), left of the middle road.
            for (int i = 0; i < 2; i++) { mesh("Decor/Flower" + i); at("Decor/Flower" + i, -5, 0, 5 + i * 5); }

            // lights
            add<LightControl>("Lights");
            add<Light>("Lights/Solar");
            add<Light>("Lights/Ground").intensity = 0.5f;

            // sky ring
            for (int s = 1; s <= 4; s++)
                for (int q = 1; q <= 2; q++) mesh("SceneDynamic/SkyBox/Ring/S" + s + "/Q" + q);
            // Empty holders, made here so they are roots that `build` activates with the rest.
            at("SceneDynamic/CarSounds");
            at("CarGoals");
        }

        // homes, persons, items, missions, icons, trees, shells, the object spool and the houses and woods that carry them
        static void buildObjects()
        {
            // Both persons get the same store limits. Their about lines are built from their
            // names.
            string[] names = { "Mick Driver", "Anna Smith" };
            PersonControl[] persons = new PersonControl[2];
            for (int i = 0; i < 2; i++)
            {
                PersonControl pc = persons[i] = add<PersonControl>("GameCon/Persons/Person" + i);
                pc.fullname = names[i];
                pc.faceSprite = new Sprite();
                pc.headSprite = new Sprite();
                pc.aboutInfo.lines = new[] { names[i] + " lives here.", "Likes cars." };
                pc.store.payload = 50;
                pc.store.loadSlots = 6;
                pc.store.missionSlots = 3;
            }

            // The houses stand at (-10, 0, 10) and (-10, 0, 40), between the ring's left side and
            // the middle road. The box, raised by 2.5, stands on the ground from y 0 to 5.
            for (int i = 0; i < 2; i++)
            {
                string house = "SceneStatic/Houses/House" + i;
                at(house, -10, 0, 10 + i * 30);
                box(house, "Building", null, new Vector3(6, 5, 6)).center = new Vector3(0, 2.5f, 0);
                // The `HomeControl` lives under GameCon, apart from the house object. `info` links
                // the two by putting the control into the house's `ObjectInfo`. Home 0 lists both
                // persons, and Home 1 only the second.
                HomeControl hc = add<HomeControl>("GameCon/Homes/Home" + i);
                hc.persons = i == 0 ? persons : new[] { persons[1] };
                hc.protectLevel = 1;
                hc.maintainPercent = 50;
                // Four cost strings each, for protect and maintain, each holding three
                // comma-separated numbers.
                hc.protectCosts = new[] { "0,0,1", "100,25,1", "200,50,1", "400,100,1" };
                hc.maintainCosts = new[] { "0,25,1", "50,50,1", "100,100,1", "200,125,1" };
                hc.titleText = "Home " + (i + 1);
                hc.aboutInfo.lines = new[] { "A home in the town.", "Built long ago." };
                hc.homeSprite = new Sprite();
                hc.oi = info(house, "Home " + (i + 1), ObjectClass.Houses, ObjectType.Home, hc, 4, new Vector3(5, 0, 6));
            }

            for (int i = 0; i < 4; i++)
            {
                // The trees stand at x 12, z 5, 17, 29 and 41, between the middle road and the
                // ring's right side. Their 1 x 4 x 1 box is raised to y 0 to 4.
                string tree = "SceneStatic/Woods/Tree" + i;
                at(tree, 12, 0, 5 + i * 12);
                box(tree, "Woods", null, new Vector3(1, 4, 1)).center = new Vector3(0, 2, 0);
                TreeControl tc = add<TreeControl>("GameCon/Trees/Tree" + i);
                // Trees get `ObjectClass.Houses` like the homes. They differ from homes by
                // `ObjectType.LeafTree`.
                tc.oi = info(tree, "Tree " + (i + 1), ObjectClass.Houses, ObjectType.LeafTree, tc, 2, new Vector3(4, 0, 5));
            }
            add<TreeMaster>("GameCon/Trees");

            // One `ItemControl` for each `ItemType` value, including None, named by the enum name.
            // `stock` and the goods look them up by that same name. Weight is 10 plus the value,
            // so a value of 3 weighs 13, and None weighs 0.
            foreach (ItemType t in Enum.GetValues(typeof(ItemType)))
            {
                ItemControl ic = add<ItemControl>("GameCon/Items/" + t);
                ic.type = t;
                ic.caption = t == ItemType.None ? "" : t.ToString();
                ic.weightOz = t == ItemType.None ? 0 : 10 + (int)t;
                ic.weight = ic.weightOz;
                ic.abouts = new[] { "", "" };
                ic.sprite = new Sprite();
            }
            // These lookups need the item objects made just above. A name with no item would yield
            // a new empty object and a null control.
            stock(persons[0].store, ItemType.MagicLamp, ItemConcern.Wished);   // Mick's wish and his own hat
            stock(persons[0].store, ItemType.WesternHat, ItemConcern.Owned);
            // One `MissionControl` for each `MissionType`, named like the items, so `mission` can
            // find them by enum name.
            foreach (MissionType t in Enum.GetValues(typeof(MissionType)))
            {
                MissionControl mc = add<MissionControl>("GameCon/Missions/" + t);
                mc.type = t;
                mc.caption = t == MissionType.None ? "" : t.ToString();
                mc.abouts = new[] { "", "" };
                mc.sprite = new Sprite();
            }
            mission(persons[0].store, MissionType.FindLamp);   // Mick offers to find his lamp
            // Every icon, None included if the enum has it, gets its enum name as its caption.
            foreach (IconType t in Enum.GetValues(typeof(IconType)))
            {
                IconControl ic = add<IconControl>("GameCon/Icons/" + t);
                ic.type = t;
                ic.caption = t.ToString();
                ic.sprite = new Sprite();
            }

            // One `ShellInfo` and a blank mesh for each shell type, under the `ShellMaster`
            // object.
            add<ShellMaster>("SceneStatic/Shells");
            foreach (ShellType t in Enum.GetValues(typeof(ShellType)))
            {
                ShellInfo si = add<ShellInfo>("SceneStatic/Shells/" + t);
                si.type = t;
                mesh("SceneStatic/Shells/" + t);
            }

            // Spool entries are `ObjectInfo`s with no control attached: one each for the player
            // car, a home and a tree, with the same radii and heights as the real ones.
            info("SceneStatic/ObjectSpool/CarMe", "Me", ObjectClass.Cars, ObjectType.CarMe, null, 2, new Vector3(2, 0, 3));
            info("SceneStatic/ObjectSpool/Home00", "Home", ObjectClass.Houses, ObjectType.Home, null, 4, new Vector3(5, 0, 6));
            info("SceneStatic/ObjectSpool/Tree00", "Tree", ObjectClass.Houses, ObjectType.LeafTree, null, 2, new Vector3(4, 0, 5));
        }

        // a store entry as the serializer makes it (no constructor run), its item control set directly
        static void stock(StoreControl s, ItemType t, ItemConcern concern, int amount = 1)
        {
            // `GetUninitializedObject` skips the constructor and the field initializers, so every
            // field starts at zero or null. Any field not set here stays that way, which is why
            // `about` gets an empty array.
            StoreItem si = (StoreItem)RuntimeHelpers.GetUninitializedObject(typeof(StoreItem));
            // `amount` defaults to 1. The Mini passes 2 gold stones.
            si.icon = at("GameCon/Items/" + t).GetComponent<ItemControl>();
            si.amount = amount;
            si.concern = concern;
            si.about = new string[0];
            s.items.Add(si);
        }

        // a mission entry made the same way, its mission control set directly
        static void mission(StoreControl s, MissionType t)
        {
            // Built without running a constructor, like `stock`, so any field not set here stays
            // zero or null.
            StoreMission sm = (StoreMission)RuntimeHelpers.GetUninitializedObject(typeof(StoreMission));
            sm.mcon = at("GameCon/Missions/" + t).GetComponent<MissionControl>();
            sm.about = new string[0];
            s.missions.Add(sm);
        }

        static ObjectInfo info(string path, string label, ObjectClass oc, ObjectType ot, ObjectControl ocon, float radius, Vector3 heights)
        {
            // The `ObjectInfo` goes on the scene object at `path`. `ocon` points to its
            // controller, which may live elsewhere or be null. `ocolor2` equals Unity's
            // `Color.yellow`.
            ObjectInfo oi = add<ObjectInfo>(path);
            oi.label = label;
            oi.oclass = oc;
            oi.otype = ot;
            oi.ocon = ocon;
            oi.radius = radius;
            oi.heights = heights;
            oi.selectable = true;
            oi.ocolor1 = Color.white;
            oi.ocolor2 = new Color(1, 0.92f, 0.016f);
            return oi;
        }

        static void road(string name, int x, int z, float yaw)
        {
            // Names join the kind and the coordinates, as in "RoadD-20_-15". Each coordinate pair
            // occurs once, so every piece gets its own path.
            string p = "SceneStatic/Roads/" + name + x + "_" + z;
            // The 4 x 0.1 x 5 box is 5 long along its forward axis. Turned by 90°, the bar pieces
            // run 5 along x, matching the 5 m step.
            box(p, "Street", null, new Vector3(4, 0.1f, 5));
            // The box top sits at -0.06 + 0.05 = -0.01, one centimetre below the ground's top.
            at(p, x, -0.06f, z).transform.rotation = Quaternion.Euler(0, yaw, 0);   // just under the ground's top: the wheels roll on the ground
        }

        // the cars (Mini, Bus), CarsControl with its steering, mapper, goal arrow
        static CarsControl buildCars(Camera mainCam, Camera guiCam)
        {
            GameObject cgo = at("CarsCon");
            // The steering and the road mapper sit on the same CarsCon object as `CarsControl`.
            // The arrow template is under Prefabs, so it stays inactive.
            CarsControl cs = cgo.AddComponent<CarsControl>();
            CarSteering st = cgo.AddComponent<CarSteering>();
            // touch sliders: a slide box centres under the finger, follows a drag beyond its rim, goes home on release
            st.device = SteerDevice.Sliders;
            st.slides.centerBoxes = st.slides.dragBoxes = st.slides.resetBoxes = true;
            cs.mapper = cgo.AddComponent<RoadMapper>();
            cs.mainCamera = mainCam;
            cs.guiCamera = guiCam;
            cs.arrowsShow = true;
            cs.comass.scale = Vector3.one;
            cs.comass.shift = new Vector3(0, -0.2f, 0);
            cs.arrowPrefab = at("Prefabs/Arrow");
            mesh("Prefabs/Arrow/A1");
            mesh("Prefabs/Arrow/A2");

            // steering controls (GuiMover slides them, the steering reads them)
            for (int s = 1; s <= 2; s++)
            {
                string p = "GamePage/Controls/SteerSlides/Slide" + s;
                // Slide2's 2.4 box spans x 4.3 to 6.7. The right icon column's boxes start at 7.1,
                // and the rose's at about 7.0.
                at(p, s == 1 ? -6.5f : 5.5f, -3.2f, 1);   // Slide2 clear of the right column and the rose
                // Slide1 takes tag SteerBoxH and Slide2 takes SteerBoxV, both on layer Gui, so GUI
                // rays find them.
                box(p, "Gui", s == 1 ? "SteerBoxH" : "SteerBoxV", new Vector3(2.4f, 2.4f, 0.1f));
                sprite(p + "/Pivo");
                sprite(p + "/Knob");
                for (int l = 0; l < 3; l++) { sprite(p + "/Ax/Line" + l); sprite(p + "/Ay/Line" + l); }
            }
            foreach (string n in new[] { "Joy0", "Joy1", "Wheel", "Car0", "Car1", "Car2" }) sprite("GamePage/Controls/SteerWheel/" + n);
            at("GamePage/Controls/SteerWheel", 0, -3, 1);

            // The Mini starts at the origin on the middle road, and the Bus at x 8.
            car("Mini", 0, 0);
            car("Bus", 8, 0);
            return cs;
        }

        static void car(string name, float x, float z)
        {
            // A car's root carries the rigidbody and the controls. Its "Complex" child carries the
            // body, the wheels, the lamps and the windows.
            bool bus = name == "Bus";
            string r = "Cars/" + name, c = r + "/Complex";
            Vector3 size = bus ? new Vector3(2.2f, 2.6f, 7) : new Vector3(1.4f, 1.0f, 3);
            at(r, x, 0, z);
            // Set here by hand: objects made by `at` do not take on their parent's layer.
            at(r).layer = layer("Car");
            Rigidbody rb = add<Rigidbody>(r);
            rb.mass = bus ? 6000 : 700;
            rb.drag = 0.5f;
            CarControl cc = add<CarControl>(r);
            add<DamageControl>(r);
            CarSubControl sub = bus ? add<BusControl>(r) : add<MiniControl>(r);

            // the body rides above the wheels: the wheel colliders touch the ground (Gear), the body box (Body) does not
            float wr = bus ? 0.4f : 0.3f;
            // Mini: the centre at 0.5 + 0.3 = 0.8 puts the body at y 0.3 to 1.3. The 0.3 wheels,
            // centred at y 0.3, reach the ground. Bus: the centre at 1.3 + 0.4 = 1.7 puts the body
            // at y 0.4 to 3.0.
            box(c, "Car", null, size).center = new Vector3(0, size.y / 2 + wr, 0);
            // car trigger: same box as the body, out of the structure rays
            BoxCollider trig = box(r + "/Trigger", "Ignore Raycast", bus ? "TriggerBus" : "TriggerMini", size);
            trig.center = new Vector3(0, size.y / 2 + wr, 0);
            trig.isTrigger = true;
            add<CarTrigger>(r + "/Trigger");

            sprite(r + "/Shadow/S1");
            sprite(r + "/Shadow/S2");
            // The headlight's `Light` starts disabled.
            add<Light>(c + "/LightsF/Light").enabled = false;
            MeshRenderer[] lamps = new MeshRenderer[4];
            // The order is fixed: the two front lamps, then the two back lamps, matching the head
            // and brake light pairs below.
            string[] lampPaths = { "LightsF/L10", "LightsF/L20", "LightsB/L10", "LightsB/L20" };
            for (int i = 0; i < 4; i++) lamps[i] = mesh(c + "/" + lampPaths[i]);
            // The exhaust outlet sits at the rear bumper: z -1.5 for the Mini and -3.5 for the
            // Bus.
            at(c + "/Exhaust/Outlet", 0, 0.4f, -size.z / 2);
            mesh(c + "/Exhaust/Pipe");
            string[] wheels = { "WheelFL", "WheelFR", "WheelBL", "WheelBR" };
            GameObject[] w = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                mesh(c + "/Wheels/" + wheels[i]);
                add<SphereCollider>(c + "/Wheels/" + wheels[i]).radius = wr;
                // Even i goes left and odd i goes right. i < 2 is the front. Mini: FL at (-0.7,
                // 0.3, 1) and BR at (0.7, 0.3, -1). This matches `points.wheel` = (1, -1).
                w[i] = at(c + "/Wheels/" + wheels[i], i % 2 == 0 ? -size.x / 2 : size.x / 2, wr, i < 2 ? size.z / 3 : -size.z / 3);
                w[i].layer = layer("Car");
            }
            MeshRenderer[] win = new MeshRenderer[4];
            // W01 to W04 become the left, right, front and back windows below.
            for (int i = 0; i < 4; i++) win[i] = mesh(c + "/Body/Windows/W0" + (i + 1));
            mesh(c + "/Body/Roof");
            // The banner starts empty, so `Player` prints it only once it gets a text. It floats 1
            // above the roof.
            text(c + "/Banner");
            at(c + "/Banner", 0, size.y + 1, 0);

            cc.type = bus ? CarType.Bus : CarType.Mini;
            cc.stats.fuelCapacity = bus ? 80 : 40;
            cc.stats.fuelNow = bus ? 60 : 30;
            cc.stats.fuelConsumption = bus ? 0.1f : 0.2f;   // the bus's tank lasts a trip of stops
            cc.stats.healthGear = cc.stats.healthBody = 100;
            cc.motion.fore.limit = bus ? new Vector2(-2, 8) : new Vector2(-3, 12);
            cc.motion.turn.limit = new Vector2(-60, 60);
            // The wheel points are ±size.z/3 and the bumper points ±size.z/2, the same offsets
            // used to place the wheels and the exhaust. For the Mini these are ±1 and ±1.5.
            cc.points.wheel = new Vector2(size.z / 3, -size.z / 3);
            cc.points.bumper = new Vector2(size.z / 2, -size.z / 2);
            cc.contacts.ground.reach = 0.5f;
            cc.shadows.s1.pos = new Vector3(0, 0, size.z / 4);
            cc.shadows.s2.pos = new Vector3(0, 0, -size.z / 4);
            cc.driving.direction.canChange = CarCanChange.Always;
            cc.driving.direction.favored = CarDirections.Ahead;
            cc.store.payload = bus ? 200 : 60;
            cc.store.loadSlots = bus ? 10 : 5;
            cc.store.missionSlots = 3;
            // Only the Mini gets cargo, 2 gold stones, and two missions. The Bus starts with an
            // empty store.
            if (!bus) stock(cc.store, ItemType.GoldStone, ItemConcern.Owned, 2);   // cargo to unload
            if (!bus) { mission(cc.store, MissionType.DeliverGold); mission(cc.store, MissionType.FindLamp); }   // its gold, Mick's lamp
            cc.screenName = bus ? "City Bus" : "Mini";
            cc.screenColors = new[] { Color.white, new Color(1, 0.92f, 0.016f), Color.red };
            cc.about = new[] { bus ? "Takes the town's people" : "Small and quick", "from stop to stop." };
            cc.devs.lights.headLights = new[] { new CarDeviceLight { materialOn = new Material((Shader)null), materialOff = new Material((Shader)null), renderLeft = lamps[0], renderRight = lamps[1] } };
            cc.devs.lights.brakeLights = new[] { new CarDeviceLight { materialOn = new Material((Shader)null), materialOff = new Material((Shader)null), renderLeft = lamps[2], renderRight = lamps[3] } };
            // The front pair turns, and all four wheels roll.
            cc.wheels.turn = new[] { w[0], w[1] };
            cc.wheels.roll = w;
            cc.window.left = win[0];
            cc.window.right = win[1];
            cc.window.front = win[2];
            cc.window.back = win[3];
            cc.window.normal = win[0];
            cc.sub = sub;
            // Mini: radius 2 and heights (1.5, 0, 2). Bus: radius 4 and heights (3.1, 0, 3.6).
            info(r, cc.screenName, ObjectClass.Cars, ObjectType.Car, cc, bus ? 4 : 2, new Vector3(size.y + 0.5f, 0, size.y + 1));

            if (bus)
            {
                // The `sub` made above is a `BusControl` whenever `bus` is true, so this cast
                // holds.
                BusControl bc = (BusControl)sub;
                for (int i = 0; i < 10; i++) mesh(c + "/Guys/Guy" + i);
                mesh(c + "/Doors/Piv1/Door1");
                mesh(c + "/Doors/Piv2/Door2");
                // The door pivots sit on the +x side, 1 m ahead of and 1 m behind the bus centre.
                at(c + "/Doors/Piv1", size.x / 2, 0, 1);
                at(c + "/Doors/Piv2", size.x / 2, 0, -1);
                string d = r + "/DoorTrigger";
                // At local x 1.1 + 0.8 = 1.9, the 1 x 1 x 3 trigger spans local x 1.4 to 2.4. With
                // the Bus at x 8, its centre at world x 9.9 falls inside a bus stop's trigger from
                // 8.5 to 12.5.
                at(d, size.x / 2 + 0.8f, 0.9f, 0);   // a guy's hip height: he leaves the bus here
                box(d, "Ignore Raycast", null, new Vector3(1, 1, 3)).isTrigger = true;
                bc.doorTrigger = add<BusDoorTrigger>(d);
                bc.doorTrigger.sphere = at(d + "/Sphere", 0.3f, 0, 0);
            }
        }
    
        // the HUD under GamePage (GUI camera at its origin, the HUD plane 1 unit in front): icons, gauges, texts, aiming
        static GuiControl buildHud(Camera mainCam, Camera skyCam, Camera guiCam)
        {
            // The four GUI components share the GamePage object. `buildDialogs` later fetches
            // `GuiDialogs` and `GuiChatroom` from here, so this method must run first.
            GameObject page = at("GamePage");
            GuiControl gc = page.AddComponent<GuiControl>();
            page.AddComponent<GuiDialogs>();
            GuiAiming ga = page.AddComponent<GuiAiming>();
            page.AddComponent<GuiChatroom>();
            gc.guiCamera = guiCam;
            gc.mainCamera = mainCam;
            gc.skyCamera = skyCam;
            const string h = "GamePage/Hud";
            // The HUD at local z 1 sits 1 unit in front of the GUI camera at world (5000, 0, 0),
            // inside its far plane.
            at(h, 0, 0, 1);

            // texts: header, notice, two footers; the logger
            string t = "GamePage/Dialogs/Texter";
            at(t, 0, 0, 1);
            string[] lines = { "Header", "Notice", "Footer1", "Footer2" };
            float[] ys = { 4.4f, 2, -4.1f, -4.6f };
            // The four text lines sit at y 4.4, 2, -4.1 and -4.6. `Player.label` climbs only from
            // names starting with "text" or "b", so they print under their own names, as in "text
            // Header: ...".
            for (int i = 0; i < 4; i++) { liner(t + "/" + lines[i]); at(t + "/" + lines[i], 0, ys[i], 0); }
            text("GamePage/Dialogs/Logger/Log0");

            // icons: tagged colliders on layer Gui, each with a ring sprite. GuiMover hides the right column (its "lt"
            // items) by +x, the left column ("rt") by -x, the top row ("up", the uppers) by +y, the controls by -y
            GuiItems it = gc.items;
            GuiSprites sp = gc.sprites;
            // Right column at x 7.5, from y 2.5 down to -2.5 in steps of 1. With 0.8 boxes,
            // neighbours leave a 0.2 gap.
            sp.ringA = icon(h + "/IconA", "IconA", 7.5f, 1.5f, ref it.bonA);
            sp.ringN = icon(h + "/IconN", "IconN", 7.5f, 2.5f, ref it.bonN);
            sp.ringT = icon(h + "/IconT", "IconT", 7.5f, 0.5f, ref it.bonT);
            sp.ringL = icon(h + "/IconL", "IconL", 7.5f, -0.5f, ref it.bonL);
            sp.ringV = icon(h + "/IconV", "IconV", 7.5f, -1.5f, ref it.bonV);
            sp.ringR = icon(h + "/IconR", "IconR", 7.5f, -2.5f, ref it.bonR);
            // Left column at x -7.5: C, D and E at y 2.5, 1.5 and 0.5, with the menu icon at 4.3.
            sp.ringC = icon(h + "/IconC", "IconC", -7.5f, 2.5f, ref it.bonC);
            sp.ringD = icon(h + "/IconD", "IconD", -7.5f, 1.5f, ref it.bonD);
            sp.ringE = icon(h + "/IconE", "IconE", -7.5f, 0.5f, ref it.bonE);
            icon(h + "/IconMenu", "IconMenu", -7.5f, 4.3f, ref it.menu);
            // The top row at y 4.4 runs from x -4 to 0 in steps of 1.
            icon(h + "/IconP", "IconP", -4, 4.4f, ref it.bonP);
            icon(h + "/Icon1", "Icon1", -3, 4.4f, ref it.bon1);
            icon(h + "/Icon2", "Icon2", -2, 4.4f, ref it.bon2);
            icon(h + "/Icon3", "Icon3", -1, 4.4f, ref it.bon3);
            icon(h + "/Icon4", "Icon4", 0, 4.4f, ref it.bon4);
            // Icons that need no item field write into this throwaway local. Each call overwrites
            // it.
            GameObject none = null;
            icon(h + "/IconTop", "IconTop", -7.5f, 3.4f, ref none);
            icon(h + "/IconNav1", "IconNav1", -4, -4.3f, ref none);
            icon(h + "/IconNav2", "IconNav2", 4, -4.3f, ref none);
            icon(h + "/IconHand", "IconHand", 4, 4.4f, ref it.hand);
            icon(h + "/IconDial", "IconDial", 3, 4.4f, ref it.dialog);
            // At scale 0.5, the rose's arrows at ±0.8 local land ±0.4 from its centre at (7.6,
            // -3.8).
            at(h + "/Rose", 7.6f, -3.8f, 0).transform.localScale = Vector3.one * 0.5f;   // narrower than its slide (1.4)
            it.rose = at(h + "/Rose");
            // `icon` returns the ring child. The arrow is the icon object's own `SpriteRenderer`,
            // fetched separately.
            sp.ringUp = icon(h + "/Rose/IconUp", "IconUp", 0, 0.8f, ref none); sp.arrowUp = at(h + "/Rose/IconUp").GetComponent<SpriteRenderer>();
            sp.ringDn = icon(h + "/Rose/IconDown", "IconDown", 0, -0.8f, ref none); sp.arrowDn = at(h + "/Rose/IconDown").GetComponent<SpriteRenderer>();
            sp.ringLt = icon(h + "/Rose/IconLeft", "IconLeft", -0.8f, 0, ref none); sp.arrowLt = at(h + "/Rose/IconLeft").GetComponent<SpriteRenderer>();
            sp.ringRt = icon(h + "/Rose/IconRight", "IconRight", 0.8f, 0, ref none); sp.arrowRt = at(h + "/Rose/IconRight").GetComponent<SpriteRenderer>();
            sp.spriteNone = new Sprite(); sp.spriteHome = new Sprite(); sp.spriteTree = new Sprite(); sp.spriteCar = new Sprite();
            sp.spriteHomeGlow = new Sprite(); sp.spriteTreeGlow = new Sprite(); sp.spriteCarGlow = new Sprite(); sp.spriteWheel = new Sprite();

            // dial, hand, gismo icons, center
            GuiDial dial = gc.icons.dial;
            // The dial reuses the IconDial object made above as its root, and its parts are
            // sprites under it.
            dial.go = it.dialog;
            dial.ring1 = sprite(h + "/IconDial/Ring1").gameObject;
            dial.ring2 = sprite(h + "/IconDial/Ring2").gameObject;
            dial.sym1 = sprite(h + "/IconDial/Sym1");
            dial.sym2 = sprite(h + "/IconDial/Sym2");
            dial.symG1 = sprite(h + "/IconDial/SymG1").gameObject;
            dial.symG2 = sprite(h + "/IconDial/SymG2").gameObject;
            dial.filler = sprite(h + "/IconDial/Filler");
            gc.icons.hand.go = it.hand;
            // `icon` added this `SpriteRenderer` to the hand object itself.
            gc.icons.hand.sym = it.hand.GetComponent<SpriteRenderer>();
            gc.icons.ghand.go = at(h + "/GHand");
            gc.icons.ghand.sym = sprite(h + "/GHand");
            gc.icons.gclear.go = at(h + "/GClear");
            add<GismoInfo>(h + "/GClear").gtype = GismoType.Clear;
            // Both gismo markers, Clear and Keep, carry id -1.
            at(h + "/GClear").GetComponent<GismoInfo>().id = -1;   // no marker's id
            gc.icons.gkeep.go = at(h + "/GKeep", 4, 4.4f, 0);   // the hand's home: dropped there, the target is kept
            add<GismoInfo>(h + "/GKeep").gtype = GismoType.Keep;
            at(h + "/GKeep").GetComponent<GismoInfo>().id = -1;
            // Only GKeep gets a collider: a 1 x 1 box on layer Gismo.
            box(h + "/GKeep", "Gismo", null, new Vector3(1, 1, 0.1f));
            gc.icons.center.go = at(h + "/Center");

            // borders, gauges, hearts, score, frames
            gc.borders.left = at(h + "/Borders/Left", -8, 0, 0);
            gc.borders.right = at(h + "/Borders/Right", 8, 0, 0);
            gc.borders.up = at(h + "/Borders/Up", 0, 5, 0);
            gc.borders.down = at(h + "/Borders/Down", 0, -5, 0);
            // The tachometer and the fuel gauge sit side by side at y -3.6, at x -2 and x 2.
            gc.tachometer.go = at(h + "/Tacho", -2, -3.6f, 0);
            gc.tachometer.needle = sprite(h + "/Tacho/Needle").gameObject;
            gc.fuelometer.go = at(h + "/Fuelo", 2, -3.6f, 0);
            gc.fuelometer.needleRender = sprite(h + "/Fuelo/Needle");
            gc.fuelometer.needle = gc.fuelometer.needleRender.gameObject;
            gc.fuelometer.pumpRender = sprite(h + "/Fuelo/Pump");
            gc.fuelometer.pumpGob = gc.fuelometer.pumpRender.gameObject;
            it.heart = at(h + "/Heart", -6, 4.4f, 0);
            gc.health.go = it.heart;
            gc.health.gear.heart = sprite(h + "/Heart/Gear");
            // Seven gear heart sprites and one body heart sprite.
            gc.health.gear.hearts = sprites(7);
            gc.health.body.heart = sprite(h + "/Heart/Body");
            gc.health.body.hearts = sprites(1);
            it.score = at(h + "/Score", 6, 3.4f, 0);
            // "value" does not start with "text" or "b", so it prints as "value". Its "shade"
            // child is skipped.
            liner(h + "/Score/value", "", "shade");
            it.frames = at(h + "/Frames", 7.5f, 4.4f, 0);
            gc.frames.frequency = text(h + "/Frames/Fps");

            // mover curves: 1 = at home; curve1 slides out (0 → 1 falls to 0), curve2 slides in
            gc.mover.curve1 = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            gc.mover.curve2 = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

            // pause canvas: screenshot planes behind the HUD
            string cv = "GamePage/Canvas";
            // The canvas at z 5 sits 4 units behind the HUD, still inside the 20-unit far plane.
            // Screen2 is a further 0.1 back.
            at(cv, 0, 0, 5);
            gc.canvas.screen0 = mesh(cv + "/Screen0").gameObject;
            gc.canvas.screen1 = mesh(cv + "/Screen1").gameObject;
            gc.canvas.screen2 = mesh(cv + "/Screen2").gameObject;
            at(cv + "/Screen2", 0, 0, 0.1f);
            // The two fade materials are told apart by name, since their shaders are null.
            gc.canvas.fadeGray = new Material((Shader)null) { name = "FadeGray" };
            gc.canvas.fadeSepia = new Material((Shader)null) { name = "FadeSepia" };

            // aiming: pointer, chooser, gismo prefab, scene targets
            string a = "GamePage/Aim/Aiming";
            // The aim controls share the HUD's depth of z 1.
            at("GamePage/Aim", 0, 0, 1);
            ga.controls = at("GamePage/Aim");
            foreach (string n in new[] { "iconUL", "iconUR", "iconLL", "iconLR" }) sprite(a + "/Pointing/Cross/Icon/" + n);
            text(a + "/Pointing/Cross/Text");
            text(a + "/Pointing/Cross/Text/range");
            sprite(a + "/Pointing/Arrow/Icon/iconC");
            text(a + "/Pointing/Arrow/Text");
            text(a + "/Pointing/Arrow/Text/range");
            at(a + "/Choosing/Icons");
            ga.Gismos = at(a + "/Choosing/Gismos");
            string gz = "Prefabs/Gismo";
            // The gismo template lives under Prefabs and stays inactive. It gets a 0.4 sphere and
            // a 0.3 capsule collider.
            ga.gismoNorm = at(gz);
            add<GismoInfo>(gz);
            add<SphereCollider>(gz).radius = 0.4f;
            add<CapsuleCollider>(gz).radius = 0.3f;
            foreach (string n in new[] { "sym1", "sym2", "ring", "arrow" }) sprite(gz + "/" + n);
            // This runs after the four child sprites exist, so they all move to the Gismo layer. A
            // child added after this line would keep the default layer.
            setLayer(at(gz), layer("Gismo"));
            // The aiming targets are the scene parents built earlier: the houses, the woods and
            // the cars.
            ga.sceneHouses = at("SceneStatic/Houses");
            ga.sceneTrees = at("SceneStatic/Woods");
            ga.sceneCars = at("Cars");
            ga.spriteHouses = new Sprite(); ga.spriteTrees = new Sprite(); ga.spriteCars = new Sprite();
            return gc;
        }

        // a HUD icon: sprite, collider on layer Gui with its tag, a ring child; returns the ring
        static SpriteRenderer icon(string path, string tag, float x, float y, ref GameObject item)
        {
            // `item` receives the icon object. The sprite, the Gui-layer box with its tag, and the
            // position all go on that same object.
            item = at(path, x, y, 0);
            sprite(path);
            box(path, "Gui", tag, new Vector3(0.8f, 0.8f, 0.1f));
            return sprite(path + "/Ring");
        }

        // the dialogs: blooms, panels and chat bubbles (GuiDialogs.gameDialogs), a little in front of the HUD
        static GuiDialogs buildDialogs(Camera mainCam, Camera guiCam)
        {
            // This component was added in `buildHud`. Calling this method first would give null
            // here.
            GuiDialogs gd = at("GamePage").GetComponent<GuiDialogs>();
            const string d = "GamePage/Dialogs/Boxes";
            // At z 0.9, the dialog boxes are 0.1 nearer the GUI camera than the HUD at z 1. A ray
            // through both hits a dialog button before the HUD icon behind it.
            gd.gameDialogs = at(d, 0, 0, 0.9f);
            gd.guiCamera = guiCam;
            gd.mainCamera = mainCam;

            // Each bloom has a centre button plus one node per type, and every node carries the
            // bloom's tag.
            bloom(d + "/Blooms/BloomHome", "ButtonBoomHome", ButtonType.BoomScene, 1,
                new[] { ButtonType.BoomAbout, ButtonType.BoomProtect, ButtonType.BoomMaintain, ButtonType.BoomResidents }, new[] { "About", "Protect", "Maintain", "Residents" });
            // "First\nName" is split by `node` into two text lines, t0 and t1.
            bloom(d + "/Blooms/BloomResids", "ButtonBoomResids", ButtonType.BoomHome, 1,
                new[] { ButtonType.BoomHome, ButtonType.BoomPerson, ButtonType.BoomPerson }, new[] { "Home", "First\nName", "Second\nName" });
            bloom(d + "/Blooms/BloomPerson", "ButtonBoomPerson", ButtonType.BoomResidents, 2,
                new[] { ButtonType.BoomAbout, ButtonType.BoomTalk, ButtonType.BoomWishes, ButtonType.BoomGive }, new[] { "About", "Talk", "Wishes", "Give" });
            bloom(d + "/Blooms/BloomCar", "ButtonBoomCar", ButtonType.BoomScene, 1,
                new[] { ButtonType.BoomStats, ButtonType.BoomInventory, ButtonType.BoomMissions }, new[] { "Stats", "Inventory", "Missions" });

            string pn = d + "/Panels/";
            panel(pn + "PanelAbout", "ButtonPaneHomeAbout", true, false);
            liners(pn + "PanelAbout/BodyLines", 4);
            panel(pn + "PanelProtect", "ButtonPaneHomeProtect", true, true);
            panel(pn + "PanelMaintain", "ButtonPaneHomeMaintain", true, true);
            foreach (string p in new[] { "PanelProtect", "PanelMaintain" })
            {
                liners(pn + p + "/BodyLines", 4);
                liners(pn + p + "/BodyCaps", 3);
                for (int i = 0; i < 4; i++) { sprite(pn + p + "/Icons/Star" + i); sprite(pn + p + "/Icons/Star" + i + "/shadow"); }
            }
            panel(pn + "PanelStats", "ButtonPaneCarStats", false, true);
            // Lines per stats part: 1 name, 2 load, 2 range, 6 condition and 2 about, 13 in all.
            int[] counts = { 1, 2, 2, 6, 2 };
            string[] parts = { "CarName", "CarLoad", "CarRange", "CarCondition", "CarAbout" };
            for (int i = 0; i < 5; i++) liners(pn + "PanelStats/Body/" + parts[i], counts[i]);
            foreach (string p in new[] { "PanelInventory", "PanelMissions" })
            {
                panel(pn + p, p == "PanelInventory" ? "ButtonPaneCarInventory" : "ButtonPaneCarMissions", false, true);
                liners(pn + p + "/Body/ItemName", 2);
                liners(pn + p + "/Body/ItemNums", 5);
                liners(pn + p + "/Body/ItemAbout", 2);
                for (int i = 0; i < 4; i++) { sprite(pn + p + "/Body/ItemSprites/S" + i); sprite(pn + p + "/Body/ItemSprites/S" + i + "/shadow"); }
            }
            panel(pn + "PanelInfo", "ButtonPaneInfo", false, true);
            liners(pn + "PanelInfo/Body/Lines", 2);

            // chat bubbles
            GuiChatroom cr = at("GamePage").GetComponent<GuiChatroom>();
            string b = d + "/Bubbles/";
            // The Speaker sits at (0, 2), the Browser at (0, -3.6), the Options at (4, -0.5) and
            // the Answer at (-4, -0.5).
            cr.bubbleSpeaker = at(b + "Speaker", 0, 2, 0);   // speaker above, options right, answer left, browser below
            liners(b + "Speaker/Lines", 5);
            sprite(b + "Speaker/Head/Symbol");
            sprite(b + "Speaker/Head/Symbol/shadow");
            area(b + "Speaker/Area9", ButtonType.BubbleSpeakerArea, 9);
            cr.bubbleBrowser = at(b + "Browser", 0, -3.6f, 0);
            // Left and Right are moved to x -3 and 3 below. End is never moved and stays at the
            // Browser's origin.
            bubbleButton(b + "Browser/Left", ButtonType.BubbleBrowserPrev, 0, "<");
            bubbleButton(b + "Browser/Right", ButtonType.BubbleBrowserNext, 0, ">");
            bubbleButton(b + "Browser/End", ButtonType.BubbleBrowserExit, 0, "End");
            at(b + "Browser/Left", -3, 0, 0);
            at(b + "Browser/Right", 3, 0, 0);
            cr.bubbleOptions = at(b + "Options", 4, -0.5f, 0);
            // Four answer buttons with ids 0 to 3, all left at the Options origin.
            for (int i = 0; i < 4; i++) bubbleButton(b + "Options/Buttons/B" + i, ButtonType.BubbleOptionsAnswer, i);
            // The Options and Answer areas get `ButtonType.None`. Only the speaker area has its
            // own type.
            area(b + "Options/Area9", ButtonType.None, 9);
            cr.bubbleAnswer = at(b + "Answer", -4, -0.5f, 0);
            liner(b + "Answer/Line/l1");
            area(b + "Answer/Area6", ButtonType.None, 6);
            return gd;
        }

        static void bloom(string r, string tag, ButtonType center, int centerLines, ButtonType[] types, string[] captions)
        {
            // The centre caption is "Name\nSurname" (two lines) when `centerLines` is 2, and
            // otherwise "Close".
            node(r + "/Center", tag, center, 0, centerLines == 2 ? "Name\nSurname" : "Close");
            for (int i = 0; i < types.Length; i++)
            {
                node(r + "/Nodes/N" + i, tag, types[i], i, captions[i]);
                // Nodes sit on a circle of radius 2, 1.2 rad apart: N0 at (2, 0), N1 at (0.72,
                // 1.86), N2 at (-1.47, 1.35), N3 at (-1.79, -0.89).
                at(r + "/Nodes/N" + i, 2 * (float)Math.Cos(i * 1.2), 2 * (float)Math.Sin(i * 1.2), 0);
                sprite(r + "/Lines/L" + i);
            }
        }

        static void node(string n, string tag, ButtonType type, int id, string caption)
        {
            // The sphere is added before `button` runs, so `button` sees a collider and adds no
            // box.
            add<SphereCollider>(n).radius = 0.5f;
            button(n, tag, type, id);
            sprite(n + "/Icon");
            sprite(n + "/Ring");
            sprite(n + "/Fill");
            string[] ls = caption.Split('\n');
            for (int i = 0; i < ls.Length; i++)
            {
                // Each caption line gets a text and two shadows, "sh1" and "sh2".
                // `Player.printTexts` skips the shadows.
                text(n + "/Text/t" + i, ls[i]);
                text(n + "/Text/t" + i + "/sh1", ls[i]);
                text(n + "/Text/t" + i + "/sh2", ls[i]);
            }
        }

        /// <summary>
        /// Makes children L0 to L(n-1), each a liner with a shadow.
        /// </summary>
        static void liners(string path, int n)
        {
            for (int i = 0; i < n; i++) liner(path + "/L" + i);
        }

        /// <summary>
        /// Each patch is a sprite on a child "s" under the named part.
        /// </summary>
        static void patches(string path, params string[] names)
        {
            foreach (string p in names) sprite(path + "/" + p + "/s");
        }

        static void panel(string r, string tag, bool symbolShadow, bool cross)
        {
            sprite(r + "/Head/Symbol");
            if (symbolShadow) sprite(r + "/Head/Symbol/shadow");
            liners(r + "/Head/Title", 2);
            sprite(r + "/Head/UnderLine");
            sprite(r + "/Head/UnderLine/shadow");
            patches(r + "/Area", "P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8", "P9");
            string bs = r + "/Buttons/";
            // Body, Symbol and Liner have no collider yet, so `button` gives each the default 0.8
            // box.
            button(bs + "Body", tag, ButtonType.PaneBack);
            button(bs + "Symbol", tag, ButtonType.PaneBack);
            button(bs + "Liner", tag, ButtonType.PaneBack);
            string[] names = { "Left", "Right", "Action" };
            // Only the info panel, tag "ButtonPaneInfo", gets `PaneOk` on its third button. Every
            // other panel gets `PaneAction`.
            ButtonType[] types = { ButtonType.PanePrev, ButtonType.PaneNext, tag == "ButtonPaneInfo" ? ButtonType.PaneOk : ButtonType.PaneAction };
            for (int i = 0; i < 3; i++)
            {
                // Capsule direction 0 lies along x, so the collider runs along the button's width.
                add<CapsuleCollider>(bs + names[i]).direction = 0;
                button(bs + names[i], tag, types[i]);
                text(bs + names[i] + "/Text", names[i]);
                patches(bs + names[i], "P1", "P2", "P3", "P7", "P8", "P9");
                at(bs + names[i], new[] { -2f, 2f, 0f }[i], -2.5f, 0);   // Left and Right keep their x, Action is centred
            }
            if (cross)
            {
                // The Cross keeps the capsule's default direction. It sits at the panel's top
                // right, (3, 2.5).
                add<CapsuleCollider>(bs + "Cross");
                button(bs + "Cross", tag, ButtonType.PaneClose);
                sprite(bs + "Cross/Sprite");
                at(bs + "Cross", 3, 2.5f, 0);
            }
        }

        static void bubbleButton(string path, ButtonType type, int id, string caption = "")
        {
            // The capsule lies along x. `button` then sees it and adds no box.
            add<CapsuleCollider>(path).direction = 0;
            button(path, "ButtonBubbles", type, id);
            text(path + "/Text", caption);
            foreach (string p in new[] { "p1", "p2", "p3", "p7", "p8", "p9" }) sprite(path + "/" + p);
        }

        static void area(string path, ButtonType type, int n)
        {
            button(path + "/PushOn", "ButtonBubbles", type);
            // n = 9 gives all nine patches. Any other n gives six, skipping p4 to p6.
            string[] ps = n == 9 ? new[] { "p1", "p2", "p3", "p4", "p5", "p6", "p7", "p8", "p9" } : new[] { "p1", "p2", "p3", "p7", "p8", "p9" };
            foreach (string p in ps) sprite(path + "/" + p);
        }

        // the menu pages (MPath) under the MenuBehaviour object, just in front of the GUI camera; buttons are hit on layer Menu
        static void buildMenu()
        {
            // The menu shares the GUI camera's x and sits at z 0.8, in front of the dialogs (0.9)
            // and the HUD (1), so its buttons are hit first.
            at("Menu").transform.position = new Vector3(5000, 0, 0.8f);
            add<MenuBehaviour>("Menu");
            string z = "Menu/pZero/Buttons/";
            mbutton(z + "downStd", MButtonKind.Std, "", 0, 0);
            mbutton(z + "downDuo1", MButtonKind.Dub1, "", 0, 0);
            mbutton(z + "downDuo2", MButtonKind.Dub2, "", 0, 0);
            // The pZero buttons all stay at the page's origin with empty captions.
            foreach (string g in new[] { "gameNew", "gamePrev", "gameFresh", "gameSaved", "gameEmpty" }) mbutton(z + g, MButtonKind.Dub1, "", 0, 0);

            string[] start = { "start", "setup", "opts", "exit" }, startText = { "Start", "Setup", "Options", "Exit" };
            // Buttons at y 1.5, 0.5, -0.5 and -1.5, 0.8 tall with 0.2 gaps. `Player.label` climbs
            // from "text" to "b1/text" to "start/b1/text" and stops after two steps.
            for (int i = 0; i < 4; i++) mbutton("Menu/pStart/Buttons/" + start[i], MButtonKind.Dub2, startText[i], 0, 1.5f - i);

            label("Menu/pChoose/Labels/caption", 0, 4.2f);
            mbutton("Menu/pChoose/Buttons1/back", MButtonKind.Std, "Back", -6, -4);
            mbutton("Menu/pChoose/Buttons1/home", MButtonKind.Std, "Home", -6, 4);
            mbutton("Menu/pChoose/Buttons1/upp", MButtonKind.Std, "Up", 6, 2);
            mbutton("Menu/pChoose/Buttons1/down", MButtonKind.Std, "Down", 6, -2);
            // Six game slots from y 2 down in steps of 1.4, the last at 2 - 5 * 1.4 = -5.
            for (int i = 0; i < 6; i++) mbutton("Menu/pChoose/Buttons2/game" + i, MButtonKind.Dub1, "", 0, 2 - i * 1.4f);

            label("Menu/pSetup/Labels/caption", 0, 4.2f, "Setup");
            mbutton("Menu/pSetup/Buttons1/back", MButtonKind.Std, "Back", -6, -4);
            mbutton("Menu/pSetup/Buttons1/fore", MButtonKind.Std, "Play", 6, -4);
            // Each group lists its name, then the left button's name and caption, then the right
            // button's name and caption.
            string[][] groups = { new[] { "game", "gameA", "A", "gameB", "B" }, new[] { "sound", "on", "On", "off", "Off" }, new[] { "grafix", "better", "Better", "faster", "Faster" } };
            for (int i = 0; i < 3; i++)
            {
                string g = "Menu/pSetup/Buttons2/" + groups[i][0];
                // The groups sit at y 2, 0 and -2. Each group's text is 0.7 above its buttons at x
                // ±1.8, whose 3-wide boxes span 0.3 to 3.3 from the centre.
                at(g, 0, 2 - i * 2, 0);
                liner(g + "/text", "", "shade");
                at(g + "/text", 0, 0.7f, 0);
                mbutton(g + "/" + groups[i][1], MButtonKind.Std, groups[i][2], -1.8f, 0);
                mbutton(g + "/" + groups[i][3], MButtonKind.Std, groups[i][4], 1.8f, 0);
            }

            label("Menu/pInGame/Labels/caption", 0, 4.2f, "Game Menu");
            mbutton("Menu/pInGame/Buttons/back", MButtonKind.Std, "Back", -6, -4);
            string[] ing = { "cont", "save", "load", "leave" }, ingText = { "Continue", "Save", "Load", "Leave" };
            for (int i = 0; i < 4; i++) mbutton("Menu/pInGame/Buttons/" + ing[i], MButtonKind.Dub2, ingText[i], 0, 1.5f - i);

            label("Menu/pConfirm/Labels/caption", 0, 4.2f);
            label("Menu/pConfirm/Labels/note1", 0, 3);
            label("Menu/pConfirm/Labels/note2", 0, 2.2f);
            mbutton("Menu/pConfirm/Buttons/back", MButtonKind.Std, "Back", -6, -4);
            mbutton("Menu/pConfirm/Buttons/confirm0", MButtonKind.Std, "", 0, 0);
            mbutton("Menu/pConfirm/Buttons/confirm1", MButtonKind.Std, "", 0, -1.4f);
        }

        // a menu button: b1 (text with shade, patch p1), b2 for the double kinds (icon with blend); a collider on layer Menu
        static void mbutton(string path, MButtonKind kind, string caption, float x, float y)
        {
            at(path, x, y, 0);
            // Menu buttons carry only the layer. Their tag is left as it is.
            box(path, "Menu", null, new Vector3(3, 0.8f, 0.1f));
            liner(path + "/b1/text", caption, "shade");
            sprite(path + "/b1/p1");
            // Std buttons end with b1. The double kinds add a b2 icon.
            if (kind == MButtonKind.Std) return;
            sprite(path + "/b2/icon");
            // The blend object is made inactive before its sprite is added, so it starts hidden.
            off(path + "/b2/icon/blend");
            sprite(path + "/b2/icon/blend");
        }

        static void label(string path, float x, float y, string s = "")
        {
            at(path, x, y, 0);
            // `Player` prints this as "caption/text" or "note1/text": it climbs once from "text",
            // then stops at a name not starting with "text" or "b".
            text(path + "/text", s);
            text(path + "/text/shade1", s);
            text(path + "/text/shade2", s);
        }

        // the sound groups, their children in Sound order
        static void buildSounds()
        {
            add<SoundControl>("Sounds");
            string[] groups = { "Mini", "Bus", "Fuel", "Fx", "Area", "Bfx", "Sw", "Coin", "Pow" };
            // The counts add up to 148 sources, handed out in order to the first 148 `Sound`
            // names. For example, the Mini group takes names 0 to 5 and the Bus group 6 to 26. An
            // enum with fewer names throws `IndexOutOfRangeException`.
            int[] counts = { 6, 21, 4, 10, 12, 40, 11, 14, 30 };
            // `Enum.GetNames` returns the names in order of their values, so k follows the `Sound`
            // values.
            string[] names = Enum.GetNames(typeof(Sound));
            int k = 0;
            for (int g = 0; g < groups.Length; g++)
                for (int i = 0; i < counts[g]; i++, k++) add<AudioSource>("Sounds/" + groups[g] + "/" + names[k]);
        }

        // coins, goods, sparks, score, smoke, breaker, nuker, popper, camera control
        static void buildMasters(Camera mainCam, Camera guiCam, CarsControl cars)
        {
            CoinMaster cm = add<CoinMaster>("Coins");
            cm.mapper = cars.mapper;
            cm.pool.startCharge = 1;
            cm.pool.rangeCharge = 12;
            cm.pool.rangeSurvive = 40;
            cm.pool.size = 100;
            string[] coins = { "Coin021", "Coin031", "Coin051" };
            for (int i = 0; i < 3; i++)
            {
                string p = "Coins/Lab/" + coins[i];
                // The coin templates are made inactive first, so their components start switched
                // off.
                off(p);
                CoinControl cc = add<CoinControl>(p);
                // Types 1 to 3 map to values 2, 3 and 5, in the order of the names above.
                cc.type = (CoinType)(i + 1);
                cc.value = new[] { 2, 3, 5 }[i];
                cc.vars.aspeed = 180;
                add<Rigidbody>(p);
                // Each coin gets two sphere colliders: a trigger at the default radius and a solid
                // one of radius 0.3.
                add<SphereCollider>(p).isTrigger = true;
                add<SphereCollider>(p).radius = 0.3f;
                foreach (string s in new[] { "fore", "ring", "back" }) mesh(p + "/item/" + s);
            }
            at("Coins/Pool");
            at("Coins/Router/Vector");

            GoodMaster gm = add<GoodMaster>("Goods");
            gm.mainCamera = mainCam;
            gm.mapper = cars.mapper;
            foreach (GoodType t in Enum.GetValues(typeof(GoodType)))
            {
                // `GoodType.None` gives the template object "Template". Every other value is named
                // by its enum name.
                string p = "Goods/Lab/" + (t == GoodType.None ? "Template" : t.ToString());
                off(p);
                GoodControl g = add<GoodControl>(p);
                g.type = t;
                g.label = t == GoodType.None ? "" : t.ToString().Substring(t >= GoodType.GemDiamond ? 3 : 4);   // "Gold", "Diamond"
                g.group = t >= GoodType.GemDiamond ? GoodGroup.Gems : GoodGroup.Items;
                // Goods below `GemDiamond` are tied to the item whose `ItemType` shares their
                // value. A value with no item name would find a new empty object and a null item.
                if (t > GoodType.None && t < GoodType.GemDiamond) g.item = at("GameCon/Items/" + (ItemType)t).GetComponent<ItemControl>();
                g.vars.arot1 = 90;
                g.vars.arot2 = 45;
                g.vars.adrag = 1;
                add<Rigidbody>(p);
                add<SphereCollider>(p).isTrigger = true;
                add<SphereCollider>(p).radius = 0.3f;
                sprite(p + "/ball/spr");
                sprite(p + "/icon/spr1");
                sprite(p + "/icon/spr2");
                mesh(p + "/icon/mesh1");
                mesh(p + "/icon/mesh2");
            }
            at("Goods/Pool");
            at("Goods/Router/Vector");

            SparkMaster sm = add<SparkMaster>("Sparks");
            sm.mainCamera = mainCam;
            sm.sparking = true;
            sm.switchable = true;
            // Eight sparks, each with c, x and y sprites.
            for (int i = 0; i < 8; i++) foreach (string s in new[] { "c", "x", "y" }) sprite("Sparks/S" + i + "/" + s);

            ScoringControl sc = add<ScoringControl>("Scoring");
            // The HUD's Score object made in `buildHud` is reused here. Prizes is new and empty.
            sc.scoreGob = at("GamePage/Hud/Score");
            sc.scoringGob = at("GamePage/Hud/Prizes");
            sc.prizePfab = at("Prefabs/Prize");
            // The prize template is a text under Prefabs, inactive and empty.
            text("Prefabs/Prize");
            sc.guiCamera = guiCam;
            sc.mainCamera = mainCam;

            SmokesControl smk = add<SmokesControl>("Smokes");
            smk.smokeBalls = at("SceneDynamic/SmokeBalls");
            smk.smokeClouds = at("SceneDynamic/SmokeClouds");
            smk.prefabBall1 = at("Prefabs/Ball1");
            sprite("Prefabs/Ball1/Item");
            smk.prefabBall2 = at("Prefabs/Ball2");
            sprite("Prefabs/Ball2/Item");
            smk.prefabCloud = at("Prefabs/Cloud");
            mesh("Prefabs/Cloud/Item");
            smk.transformer = at("SceneDynamic/Transformer");
            smk.mainCamera = mainCam;

            add<CarBreaker>("Breaker");
            // Only the Breaker object itself is set to the Debris layer.
            at("Breaker").layer = layer("Debris");

            add<CarNuker>("Nuker");
            at("Nuker/Lumen");
            for (int i = 0; i < 2; i++) { add<FumeControl>("Nuker/Fabs/F" + i + "/f"); mesh("Nuker/Fabs/F" + i + "/f"); }
            at("Nuker/Fumes");
            // A 16 x 8 torus: 153 vertices and 768 indices.
            mesh("Nuker/Torus/torus", torusMesh(16, 8));
            mesh("Nuker/Sphere/sphere");

            add<BonPopper>("Popper");

            CameraControl cam = add<CameraControl>("SceneDynamic/Cameras");
            // `CameraControl` sits on the cameras' parent and gets the main and sky cameras made
            // at the start of `build`.
            cam.mainCam.cam = mainCam;
            cam.skyCam.cam = at("SceneDynamic/Cameras/Sky").GetComponent<Camera>();
        }

        // a torus of n x m quads: (n+1)(m+1) vertices, n·m·6 triangle indices
        static Mesh torusMesh(int n, int m)
        {
            // The i = n ring repeats the i = 0 positions, and j = m repeats j = 0. Seams get
            // duplicate vertices, so no index wraps around.
            Vector3[] v = new Vector3[(n + 1) * (m + 1)];
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= m; j++)
                {
                    // The tube radius is 0.3 around a major radius of 1: r runs from 0.7 to 1.3
                    // and y from -0.3 to 0.3.
                    float a = i * 2 * Mathf.PI / n, b = j * 2 * Mathf.PI / m, r = 1 + 0.3f * Mathf.Cos(b);
                    v[i * (m + 1) + j] = new Vector3(r * Mathf.Cos(a), 0.3f * Mathf.Sin(b), r * Mathf.Sin(a));
                }
            int[] t = new int[n * m * 6];
            for (int i = 0, k = 0; i < n; i++)
                for (int j = 0; j < m; j++)
                {
                    // q is the same j on the next ring. For i = 0, j = 0: p = 0 and q = m + 1 = 9,
                    // giving triangles (0, 9, 1) and (1, 9, 10). The last q + 1 is (n + 1)(m + 1)
                    // - 1, the final vertex.
                    int p = i * (m + 1) + j, q = p + m + 1;
                    t[k++] = p; t[k++] = q; t[k++] = p + 1;
                    t[k++] = p + 1; t[k++] = q; t[k++] = q + 1;
                }
            return new Mesh { vertices = v, triangles = t };
        }

        // GameControl and the controllers it holds
        static void buildControl(CarsControl cars, GuiControl gui, GuiDialogs dia)
        {
            // Every controller is found by path and `GetComponent`, so this step must run after
            // the methods that add them. A missing component would leave its field null.
            GameControl g = add<GameControl>("GameControl");
            g.menuCon = at("Menu").GetComponent<MenuBehaviour>();
            g.carsCon = cars;
            g.audioCon = at("Sounds").GetComponent<SoundControl>();
            g.guiCon = gui;
            g.guiDial = dia;
            g.crowdCon = at("Crowd").GetComponent<CrowdControl>();
            g.decoCon = at("Decor").GetComponent<SceneDecorator>();
            g.camCon = at("SceneDynamic/Cameras").GetComponent<CameraControl>();
            g.sceneCon = at("Scene").GetComponent<SceneControl>();
            g.scoreCon = at("Scoring").GetComponent<ScoringControl>();
            g.smokeCon = at("Smokes").GetComponent<SmokesControl>();
            g.lightCon = at("Lights").GetComponent<LightControl>();
            g.coinMaster = at("Coins").GetComponent<CoinMaster>();
            g.goodMaster = at("Goods").GetComponent<GoodMaster>();
            g.sparkMaster = at("Sparks").GetComponent<SparkMaster>();
            g.spawner = at("Popper").GetComponent<BonPopper>();
            g.breaker = at("Breaker").GetComponent<CarBreaker>();
            g.nuker = at("Nuker").GetComponent<CarNuker>();
        }
    }
}
