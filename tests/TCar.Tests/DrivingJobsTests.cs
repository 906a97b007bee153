/*
 * These tests play driving, menu and save/load jobs through Game. Each one starts with
 * Game.started(), sends key, hold, wait, tap and press commands through run, and checks the text
 * run returns together with car, pool, GUI and file state read from static singletons. The save
 * and load arrays are fixed menu paths reused by the save, load and delete tests. shown counts the
 * active children under a named object for the smoke and nuker checks. To reach a case quickly,
 * several tests move the car or set fuel, health or score directly, and some seed Random so that
 * random picks come out the same on every run.
 */
using System.IO;
using System.Linq;
using TCar;
using TCar.Save;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Jobs 6-8 (save, load, delete games), 12-15 and 17-21 (the rest of driving), played through the host example.
    public class DrivingJobsTests
    {
        static CarControl myCar => CarMaster.getMyCar().cc;
        /// <summary>
        /// Escape opens the in-game menu, the wait of 40 lets it appear, then Save is tapped
        /// followed by the first confirm button.
        /// </summary>
        static readonly string[] save = { "key Escape", "wait 40", "tap Menu/pInGame/Buttons/save", "tap Menu/pConfirm/Buttons/confirm0" };
        /// <summary>
        /// Loading goes through the choose page and always picks the first slot, game0.
        /// </summary>
        static readonly string[] load = { "key Escape", "wait 40", "tap Menu/pInGame/Buttons/load", "wait 5", "tap Menu/pChoose/Buttons2/game0", "tap Menu/pConfirm/Buttons/confirm0" };

        /// <summary>
        /// Only direct children that are active count. Transform enumerates its children, and Cast
        /// turns them into Transforms for the LINQ count.
        /// </summary>
        static int shown(string parent) => GameObject.Find(parent).transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);

        [Fact]
        public void Job6SaveWritesTheGameFilesAndListsTheSlot()
        {
            Game g = Game.started();
            Assert.Contains("Your Game has been saved", g.run(save));
            // g.data is the folder the game writes to. One save gives exactly one info file and
            // one data file.
            string[] info = Directory.GetFiles(g.data, "game_*.json"), data = Directory.GetFiles(g.data, "gdata_*.json");
            Assert.Single(info);
            // Both file names end in the same key. Substring(4) cuts "game" and Substring(5) cuts
            // "gdata", so "game_x.json" and "gdata_x.json" both leave "_x.json".
            Assert.Equal(Path.GetFileName(info[0]).Substring(4), Path.GetFileName(data.Single()).Substring(5));
            // The load list then shows the saved slot as game0.
            Assert.Contains("game0/b1/text: SaveGame ", g.run("tap screen", "tap Menu/pInGame/Buttons/load", "wait 5"));
            File.Delete(data[0]);                                   // a slot whose data file is gone does not load
            Assert.Contains("Your Game was not loaded!", g.run("tap Menu/pChoose/Buttons2/game0", "tap Menu/pConfirm/Buttons/confirm0"));
            Directory.Delete(g.data, true);                         // nowhere to write: not saved
            // The steps go back from the choose page to the in-game menu and try to save again.
            Assert.Contains("Your Game was not saved!", g.run("tap screen", "wait 5", "tap Menu/pChoose/Buttons1/back", "wait 5", "tap Menu/pInGame/Buttons/save", "tap Menu/pConfirm/Buttons/confirm0"));
        }

        // the data of both cars, the score, coins and goods come back from the files, camera and HUD on the saved player's car
        [Fact]
        public void Job7LoadBringsBackTheSavedGame()
        {
            Game g = Game.started();
            // Car 0 is the player's own car and car 1 is the bus.
            CarControl mini = CarMaster.getCarCon(0), bus = CarMaster.getCarCon(1);
            // The drive also pops coins with Alpha2 and goods with Alpha3, so that both pools have
            // something to save.
            g.run("key E", "wait 60", "hold UpArrow 20", "key Alpha2", "wait 60", "key Alpha3", "wait 60");
            // Body health and a magic lamp are set by hand, so the load has to bring back values
            // that driving alone would not give.
            mini.health.body.value = 0.6f;
            mini.store.itemAdd(ItemType.MagicLamp, -1);
            // N switches the player to the other car, which is then started and driven. The save
            // later reports City Bus as the selected car.
            g.run("key N", "key E", "wait 60", "hold UpArrow 20");
            Assert.Contains("Your Game has been saved", g.run(save));
            StopLightControl light = SceneControl.o.stopLights[0];
            int phase = light.lamps.phase;
            float inPhase = light.timestamp;
            // These values are recorded right after the save, so they are exactly what the files
            // must bring back.
            Vector3 at = mini.transform.position, busAt = bus.transform.position, coinAt = CoinPool.o.coins.used.First.Value.transform.position;
            float fuel = mini.tank.fuel.level, score = Scoring.score.value;
            int coins = CoinPool.o.coins.used.Count, goods = GoodPool.o.goods.used.Count, items = mini.store.totalAmount();
            Assert.True(coins > 0 && goods > 0);
            // Play goes on after the save, with a switch back to the own car and a drive, so
            // positions and fuel move away from the saved ones.
            g.run("tap screen", "wait 5", "tap Menu/pInGame/Buttons/cont", "wait 40", "key N", "hold UpArrow 40", "wait 60");
            // The saved values are overwritten here, so that each one the load restores is a real
            // change: body back to 1, the lamp removed, score 10.
            mini.health.body.value = 1;
            mini.store.itemRemove(mini.store.itemFind(ItemType.MagicLamp));
            Scoring.score.value = 10;

            string seen = g.run(load);
            Assert.Contains("Your Game has been loaded", seen);
            Assert.Contains("Selected Car: City Bus", seen);
            // Both cars must be back within 0.01 of their saved positions.
            Assert.True(Vector3.Distance(at, mini.transform.position) < 0.01f && Vector3.Distance(busAt, bus.transform.position) < 0.01f);
            Assert.Equal(fuel, mini.tank.fuel.level, 3);
            Assert.Equal(0.6f, mini.health.body.value, 3);
            Assert.Equal(items, mini.store.totalAmount());
            Assert.True(mini.store.itemFind(ItemType.MagicLamp) >= 0);
            Assert.Equal(score, Scoring.score.value);
            Assert.Equal(coins, CoinPool.o.coins.used.Count);
            Assert.True(Vector3.Distance(coinAt, CoinPool.o.coins.used.First.Value.transform.position) < 0.01f);
            Assert.Equal(goods, GoodPool.o.goods.used.Count);
            // After the load, the player's car, the taken flags and the camera's target all point
            // at the bus again.
            Assert.Same(bus, myCar);
            Assert.True(bus.taken && !mini.taken);
            Assert.Same(bus.transform, CameraControl.o.mainCam.target.tm);
            g.run("tap screen", "wait 40", "key E", "wait 60", "hold UpArrow 20");
            // The bus must move more than 1 along z, showing that the loaded car can be driven and
            // is not only placed.
            Assert.True(bus.transform.position.z > busAt.z + 1);
            Assert.Equal(phase, light.lamps.phase);                     // the stop light goes on from the saved seconds in its phase
            // The range 3.9 to 4.2 seconds over 121 frames allows about 0.0322 to 0.0347 seconds a
            // frame, that is roughly 29 to 31 frames a second.
            Assert.InRange(light.timestamp - inPhase, 3.9f, 4.2f);      // 121 frames of play since the load
        }

        [Fact]
        public void Job8DeleteRemovesTheFilesAndTheSlot()
        {
            Game g = Game.started();
            g.run(save);
            // Leave, with the second confirm button, returns to the start menu.
            g.run("tap screen", "wait 5", "tap Menu/pInGame/Buttons/leave", "tap Menu/pConfirm/Buttons/confirm1", "wait 60");
            Assert.Contains("game1/b1/text: SaveGame ", g.run("tap Menu/pStart/Buttons/start", "wait 5"));
            string seen = g.run("tap Menu/pChoose/Buttons1/back", "wait 5", "tap Menu/pStart/Buttons/opts", "wait 5");
            Assert.Contains("caption/text: Delete Games", seen);
            // The delete page lists only the one saved game, which is therefore its game0.
            Assert.Single(GameShow.games);
            Assert.Contains("The Game has been deleted", g.run("tap Menu/pChoose/Buttons2/game0", "wait 5", "tap Menu/pConfirm/Buttons/confirm0"));
            Assert.Empty(Directory.GetFiles(g.data, "game_*.json"));
            Assert.Empty(Directory.GetFiles(g.data, "gdata_*.json"));
            Assert.Empty(GameShow.games);
            Assert.DoesNotContain(GameBase.games, gi => gi.type == GameType.Fresh);
        }

        // one finger: Slide1 gives speed (up) and turn (sideways); C: two fingers, Slide2 gives speed; the wheel by a nav icon
        [Fact]
        public void Job12TouchSteeringBySlidersAndWheel()
        {
            Game g = Game.started();
            CarSteering cs = CarsControl.o.steering;
            // Slide1 is held for 20 with the numbers 0.5 and 0.8. The car has to move forward
            // along z and also turn to a heading between 5 and 90 degrees.
            g.run("key E", "wait 60", "press GamePage/Controls/SteerSlides/Slide1 20 0.5 0.8");
            Assert.True(myCar.transform.position.z > 0.5f);
            Assert.True(myCar.transform.eulerAngles.y > 5 && myCar.transform.eulerAngles.y < 90);
            // The tachometer's place is recorded first, so the switch to two fingers can be shown
            // to move it.
            Vector3 tacho = GuiControl.o.tachometer.go.transform.localPosition;
            Assert.Contains("Steering with Two Fingers", g.run("key C", "wait 30"));
            Assert.True(cs.slides.ss2.box.go.activeSelf);
            Assert.NotEqual(tacho, GuiControl.o.tachometer.go.transform.localPosition);
            Vector3 at = myCar.transform.position;
            // With 0 as its first number, Slide2 still has to move the car more than 0.5.
            g.run("press GamePage/Controls/SteerSlides/Slide2 20 0 0.8");
            Assert.True(Vector3.Distance(at, myCar.transform.position) > 0.5f);
            Assert.Contains("Steering with One Finger", g.run("key C", "wait 5"));
            // Wheel steering is set on the steering object directly, not by a key. A press on the
            // first nav icon must then change the heading.
            cs.device = SteerDevice.Wheel;
            float heading = myCar.transform.eulerAngles.y;
            g.run("press GamePage/Hud/IconNav1 30 0.2 0.2");
            Assert.NotEqual(heading, myCar.transform.eulerAngles.y);
        }

        [Fact]
        public void Job13FuelRunsDryAndTheGasStationRefills()
        {
            Game g = Game.started();
            g.run("key E", "wait 60");
            // A level of 0.03 runs out within the hold and wait that follow. At zero the engine is
            // turned off.
            myCar.tank.fuel.level = 0.03f;
            Assert.Contains("The Fuel Tank is empty !", g.run("hold UpArrow 60", "wait 60"));
            Assert.Equal(0f, myCar.tank.fuel.level);
            Assert.Equal(EngineState.Off, myCar.sub.engine.state);
            myCar.transform.position = new Vector3(-20, 0, 55);       // before the gas station, a little fuel left
            myCar.tank.fuel.level = 0.05f;
            // After a restart, a short drive of 12 and braking for 10 bring the car to the pump. A
            // level between 0.3 and 1 shows that filling is under way but not done.
            string seen = g.run("key E", "wait 60", "hold UpArrow 12", "hold DownArrow 10", "wait 60");
            Assert.True(myCar.tank.connected);
            Assert.True(myCar.tank.fuel.level > 0.3f && myCar.tank.fuel.level < 1);
            Assert.Contains("sound FuelFillUp10", seen);
            GuiFuelometer gauge = GuiControl.o.fuelometer;             // the pump bounces in its colour, the needle takes the fuel's
            Assert.Equal(myCar.tank.pump.gcolor, gauge.pumpRender.color);
            Assert.Equal(myCar.tank.pump.ncolor, gauge.needleRender.color);
            // Another 150 lets the filling finish and report a full tank.
            Assert.Contains("The Fuel Tank is full", g.run("wait 150"));
            Assert.True(myCar.tank.fuel.level > 0.99f);
        }

        [Fact]
        public void Job14HeadlightsAndBrakeLights()
        {
            Game g = Game.started();
            CarDeviceLight head = myCar.devs.lights.headLights[0], brake = myCar.devs.lights.brakeLights[0];
            string seen = g.run("key E", "wait 60", "key L", "wait 2");
            Assert.Contains("sound SwLightOn12", seen);
            Assert.Contains("Head Lights: On", seen);
            Assert.True(myCar.devs.lights.headLight.enabled);
            // With the head lights on, the headlight shows its on material while the brake light
            // keeps its off material.
            Assert.Same(head.materialOn, head.renderLeft.sharedMaterial);
            Assert.Same(brake.materialOff, brake.renderLeft.sharedMaterial);
            // Braking for 5 switches the brake light to its on material.
            g.run("hold DownArrow 5");
            Assert.Same(brake.materialOn, brake.renderRight.sharedMaterial);
            seen = g.run("key L", "wait 2");
            Assert.Contains("Head Lights: Off", seen);
            Assert.Contains("sound SwLightOff12", seen);
            Assert.False(myCar.devs.lights.headLight.enabled);
            Assert.Same(head.materialOff, head.renderRight.sharedMaterial);
            // Each new object takes a lower id, so an id of 1000 followed by 999 gives 1, meaning
            // nothing else was created. Up to 5 allows at most 4 other objects over the 5 frames.
            int id = new Material((Shader)null).GetInstanceID();   // objects count down: no lamp gets a copy of its material each frame
            g.run("wait 5");
            Assert.InRange(id - new Material((Shader)null).GetInstanceID(), 1, 5);
        }

        // from a standstill at the start; the seed makes the car's own pick at the T-crossing (z = 65) a Left
        [Fact]
        public void Job15AutoCruiseFollowsTheRoad()
        {
            Game g = Game.started();
            Random.InitState(2);
            g.run("key E", "wait 60");
            Assert.Contains("Auto Drive: On", g.run("key A"));
            // After 75 with Auto Drive on and no key held, the car has to be on the first straight
            // road.
            g.run("wait 75");
            Vector3 at = myCar.transform.position;
            Assert.True(at.z > 20 && Mathf.Abs(at.x) < 1.5f);              // along the roads at x = 0, no key held
            Assert.True(myCar.goal.arrow.transform.position.z > at.z);     // the goal arrow leads on the next road
            Assert.StartsWith("RoadS", myCar.goal.roads.now.name);
            g.run("wait 150");
            // After 150 more, the car has picked Left at the crossing and is on a RoadD road, at x
            // below -5 and past z = 60.
            Assert.Equal(CarDirections.Left, myCar.driving.direction.favored);
            Assert.StartsWith("RoadD", myCar.goal.roads.now.name);           // turned left onto the crossing road along x
            Assert.True(myCar.transform.position.x < -5 && myCar.transform.position.z > 60);
            Assert.Contains("Auto Drive: Off", g.run("key A"));
        }

        [Fact]
        public void Job17ReviveCostsHundredPoints()
        {
            Game g = Game.started();
            // The car is placed 2 above the ground at a 30 degree heading and rolled 120 degrees,
            // so it lands on its side.
            myCar.transform.position = new Vector3(3, 2, 3);
            myCar.transform.rotation = Quaternion.Euler(0, 30, 120);    // lying on its side
            g.run("wait 30");                                           // fallen over: Stats shows the crash
            // Low fuel and gear health make the revive visibly refill both to 1.
            myCar.tank.fuel.level = 0.1f;
            myCar.health.gear.value = 0.2f;
            // IconR revives within a single frame. It pays 100 (1000 becomes 900), fills fuel,
            // gear and body Stats, and sets the car back near the ground.
            string seen = g.run("tap GamePage/Hud/IconR", "wait 1");
            Assert.Contains("The Car is revived", seen);
            Assert.Contains("Prize01: -100", seen);
            Assert.Equal(900, Scoring.score.value);
            Assert.Equal(1f, myCar.tank.fuel.level);
            Assert.Equal(1f, myCar.health.gear.value);
            Assert.Equal(100f, myCar.stats.healthBody);
            Assert.True(myCar.transform.position.y < 0.05f);           // on the ground, not on its own roof
            g.run("wait 30");
            // After 30 more, the car must be upright within 0.1 degree and keep its 30 degree
            // heading to 1 decimal place.
            Assert.True(Vector3.Angle(Vector3.up, myCar.transform.up) < 0.1f);      // upright on the ground, same heading
            Assert.Equal(30f, myCar.transform.eulerAngles.y, 1);
            Assert.True(myCar.transform.position.y < 0.05f);
            // With 50 points, under the price of 100, R refuses with a message and a gong, and the
            // score stays 50.
            Scoring.score.value = 50;
            seen = g.run("key R", "wait 5");
            Assert.Contains("Reviving costs 100 Points !", seen);
            Assert.Contains("sound BfxAccGong02", seen);
            Assert.Equal(50, Scoring.score.value);
        }

        [Fact]
        public void Job18CameraViewsCycle()
        {
            Game g = Game.started();
            Transform cam = CameraControl.o.mainCam.tm;
            g.run("wait 30");
            // The camera's height above the car in view 0 is the reference for the view change.
            float height = cam.position.y - myCar.transform.position.y;
            g.run("key V", "wait 30");
            Assert.Equal(1, CameraControl.o.mainCam.view);
            Assert.True(Mathf.Abs(cam.position.y - myCar.transform.position.y - height) > 0.3f);
            // Two taps from view 1 come back to view 0, which fits three views stepping 0, 1, 2
            // and back to 0.
            g.run("tap GamePage/Hud/IconV", "tap GamePage/Hud/IconV");
            Assert.Equal(0, CameraControl.o.mainCam.view);
        }

        [Fact]
        public void Job19CrashesCostHealthAndFlashTheHearts()
        {
            Game g = Game.started();
            g.run("key E", "wait 60");
            myCar.transform.position = new Vector3(12, 0, -5);    // facing a tree at z = 5
            Color heart = GuiControl.o.health.body.heart.color;
            // Driving into the tree for 60 crashes the car: body health drops below 1, the heart
            // goes Flashy and its colour changes.
            string seen = g.run("hold UpArrow 60");
            Assert.Contains("sound BfxNoisyCrash04", seen);
            Assert.True(myCar.health.body.value < 1);
            Assert.Equal(CarHeart.State.Flashy, myCar.health.body.state);
            Assert.NotEqual(heart, GuiControl.o.health.body.heart.color);
            // Stats shows body health as a percentage compared in whole units, so a value of 0.91
            // must show as 91.
            Assert.Equal(myCar.health.body.value * 100, myCar.stats.healthBody, 0);
            // A crash alone leaves the car in the Normal state.
            Assert.Equal(CarState.Normal, myCar.state);
        }

        [Fact]
        public void Job20SelfDestructUpToTheRestoredCar()
        {
            Game g = Game.started();
            CarControl car = myCar;
            car.transform.position = new Vector3(12, 0, -5);     // facing a tree at z = 5: the crash leaves Stats at 91 %
            // After the crash, Alpha4 sets off the self-destruct. 240 later the car is Exploded
            // and hidden, while the breaker's copy with more than 10 debris pieces is shown.
            string seen = g.run("key E", "wait 60", "hold UpArrow 60", "key Alpha4", "wait 240");
            Assert.Contains("The Car is broken !", seen);
            Assert.Contains("sound PowDown", seen);
            Assert.Contains("sound PowFlash", seen);
            Assert.Equal(CarState.Exploded, car.state);
            Assert.False(car.gameObject.activeSelf);
            Assert.True(CarBreaker.o.car.gameObject.activeSelf && CarBreaker.o.debris.Count > 10);   // the shattered copy
            // 360 more reach the nuker's fireball, with some fumes showing, and 150 after that the
            // nuker is off again.
            seen = g.run("wait 360");
            Assert.Contains("sound PowerBoom", seen);
            Assert.Equal(CarNuker.Phase.FireBall, CarNuker.o.phase);
            Assert.True(shown("Nuker/Fumes") > 0);
            g.run("wait 150");
            Assert.Equal(CarNuker.Phase.Off, CarNuker.o.phase);
            // The same car comes back Normal and active, with gear, body Stats and fuel full and
            // the time scale back at 1.
            Assert.Equal(CarState.Normal, car.state);
            Assert.True(car.gameObject.activeSelf);
            Assert.Equal(1f, car.health.gear.value);
            Assert.Equal(100f, car.stats.healthBody);
            Assert.Equal(1f, car.tank.fuel.level);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void Job21ExhaustSmokeAndEngineSound()
        {
            // The seed is set before Game.started here, while Job15 and Job23 seed after the game
            // has started.
            Random.InitState(0);   // the exhaust's 1 in 10 pick gives clouds while the car speeds up
            Game g = Game.started();
            CarEngine e = myCar.sub.engine;
            g.run("key E", "wait 60");
            // Starting the engine alone already shows smoke balls or clouds and starts the idling
            // sound.
            Assert.True(shown("SceneDynamic/SmokeBalls") + shown("SceneDynamic/SmokeClouds") > 0);
            Assert.True(e.motorIdling.isPlaying && e.motorIdling.volume > 0);
            // The idling pitch and the driving volume are recorded, so that acceleration can be
            // shown to raise both.
            float pitch = e.motorIdling.pitch, drive = e.motorDriving.volume;
            g.run("hold UpArrow 40");
            Assert.True(e.motorIdling.pitch > pitch);
            Assert.True(e.motorDriving.volume > drive);
            // After holding the throttle for 40, more than 3 smoke balls and at least one cloud
            // must be showing.
            Assert.True(shown("SceneDynamic/SmokeBalls") > 3 && shown("SceneDynamic/SmokeClouds") > 0);
        }
    }
}
