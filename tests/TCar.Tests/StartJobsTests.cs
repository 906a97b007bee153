/*
 * Drives the full game through Game's typed commands, then checks both the printed output and the
 * static state of menus, simulation, cars and HUD. Game.started leaves each test in a running game
 * with the player's car taken. Commands such as "wait n" and "hold key n" count frames, so every
 * check follows enough frames for the effect to settle. Tests that read text pass the value
 * returned by run, which holds only what those commands printed, or search the whole output when
 * earlier lines count too.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TCar;
using TCar.Menu;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Jobs 1-5, 9-11, 16 and 33, played through the host example.
    public class StartJobsTests
    {
        /// <summary>
        /// Looked up on every use, so after a car switch it follows whichever car is taken now.
        /// </summary>
        static CarControl myCar => CarMaster.getMyCar().cc;

        [Fact]
        public void Job1StartShowsTheStartPageOverAPausedWorld()
        {
            Game g = new Game();
            // Forty frames let the start page build and print its button texts and header.
            g.run("wait 40");
            string seen = g.output.ToString();
            foreach (string s in new[] { "start/b1/text: Start", "setup/b1/text: Setup", "opts/b1/text: Options", "exit/b1/text: Exit", "Header: Game Paused ::" })
                Assert.Contains(s, seen);
            Assert.Equal(GameMode.InMenu, GameCon.mode);
            Assert.Same(MenuCon.pages.pStart, MenuCon.browser.page);
            // The start page sits over a paused simulation, not an empty scene.
            Assert.Equal(Sim.State.isPaused, Sim.state);
            g.run("press screen 5");                                // a long press where no button is
            Assert.Same(MenuCon.pages.pStart, MenuCon.browser.page);
        }

        [Fact]
        public void Job2NewOrSavedGameFromTheMenuLeavesItIntoARunningGame()
        {
            Game g = Game.started();
            Assert.Contains("confirm0/b1/text: Start New Game", g.output.ToString());
            Assert.Equal(GameMode.InGame, GameCon.mode);
            Assert.Equal(Sim.State.isRunning, Sim.state);
            Assert.Null(MenuCon.browser.page);
            Assert.True(myCar.taken);

            Vector3 at = myCar.transform.position;              // saved here, then driven away and left
            // Saves the game while the car still stands at the spot, then continues playing from
            // the in-game menu.
            g.run("key Escape", "wait 40", "tap Menu/pInGame/Buttons/save", "tap Menu/pConfirm/Buttons/confirm0", "tap screen", "wait 5", "tap Menu/pInGame/Buttons/cont", "wait 40");
            // Starts the engine, drives for 40 frames, then leaves without saving; confirm1 is the
            // leave choice, while confirm0 served the save above.
            g.run("key E", "wait 60", "hold UpArrow 40", "key Escape", "wait 40", "tap Menu/pInGame/Buttons/leave", "tap Menu/pConfirm/Buttons/confirm1", "wait 60");
            Assert.True(Vector3.Distance(at, myCar.transform.position) > 5f);
            // Choosing game1 and confirming must load the saved game, putting the car back within
            // 1 cm of where it was saved and running again.
            g.run("tap Menu/pStart/Buttons/start", "wait 5", "tap Menu/pChoose/Buttons2/game1", "tap Menu/pConfirm/Buttons/confirm0", "wait 40");
            Assert.True(Vector3.Distance(at, myCar.transform.position) < 0.01f);
            Assert.Equal(Sim.State.isRunning, Sim.state);
        }

        [Fact]
        public void Job3SetupSwitchesChangeTheirSettingAndText()
        {
            Game g = new Game();
            g.run("wait 40", "tap Menu/pStart/Buttons/setup");
            Assert.Same(MenuCon.pages.pSetup, MenuCon.browser.page);
            // run returns only what these two taps printed, so the text checks cannot pass on a
            // line printed earlier.
            string seen = g.run("tap Menu/pSetup/Buttons2/sound/off", "tap Menu/pSetup/Buttons2/grafix/faster");
            Assert.True(GameSetup.Audio.disabled);
            Assert.False(GameSetup.Grafix.useGroundDecoration);
            Assert.Contains("Sound Off", seen);
            Assert.Contains("Graphics Faster", seen);
            g.run("tap Menu/pSetup/Buttons2/sound/on", "tap Menu/pSetup/Buttons1/back");
            Assert.False(GameSetup.Audio.disabled);
            Assert.Same(MenuCon.pages.pStart, MenuCon.browser.page);
        }

        [Fact]
        public void Job4PauseStopsTheWorldAndResumeRestartsIt()
        {
            Game g = Game.started();
            g.run("key E", "wait 30", "hold UpArrow 20");
            // Moving first means a world that failed to stop would show up as a change of position
            // below.
            string seen = g.run("key P", "wait 40");
            Assert.Contains("Header: Game Paused ::", seen);
            Assert.Equal(Sim.State.isPaused, Sim.state);
            Vector3 at = myCar.transform.position;
            // Twenty paused frames must leave the car within 1 cm of where it stopped.
            g.run("wait 20");
            Assert.True(Vector3.Distance(at, myCar.transform.position) < 0.01f);
            // Tapping the P icon resumes play, and 20 frames of throttle then move the car more
            // than 0.5 m.
            Assert.Contains("Header: Game Running >>", g.run("tap GamePage/Hud/IconP", "hold UpArrow 20"));
            Assert.True(Vector3.Distance(at, myCar.transform.position) > 0.5f);
        }

        [Fact]
        public void Job5InGameMenuContinuesOrLeavesToTheStartPage()
        {
            Game g = Game.started();
            string seen = g.run("key Escape", "wait 40");
            Assert.Contains("cont/b1/text: Continue", seen);
            Assert.Same(MenuCon.pages.pInGame, MenuCon.browser.page);
            g.run("tap Menu/pInGame/Buttons/cont", "wait 40");
            Assert.Equal(GameMode.InGame, GameCon.mode);
            Assert.Equal(Sim.State.isRunning, Sim.state);
            // confirm1 confirms leaving, which ends on the start page with the game back in menu
            // mode.
            g.run("key Escape", "wait 40", "tap Menu/pInGame/Buttons/leave", "tap Menu/pConfirm/Buttons/confirm1", "wait 60");
            Assert.Same(MenuCon.pages.pStart, MenuCon.browser.page);
            Assert.Equal(GameMode.InMenu, GameCon.mode);
        }

        [Fact]
        public void Job9EngineStartsRunsAndStops()
        {
            Game g = Game.started();
            // Two frames after E the engine is still starting and has printed its start sound; 60
            // more frames bring it to running.
            string seen = g.run("key E", "wait 2");
            Assert.Equal(EngineState.Starting, myCar.sub.engine.state);
            Assert.Contains("sound MiniMotorStart11", seen);
            g.run("wait 60");
            Assert.Equal(EngineState.Running, myCar.sub.engine.state);
            Assert.True(myCar.devs.engine.isOn);
            // A second E stops the engine, which passes through Stopping before reaching Off
            // within 90 frames.
            g.run("key E", "wait 2");
            Assert.Equal(EngineState.Stopping, myCar.sub.engine.state);
            g.run("wait 90");
            Assert.Equal(EngineState.Off, myCar.sub.engine.state);
            // With the fuel emptied, E prints the empty-tank message and the engine never leaves
            // Off.
            myCar.tank.fuel.level = 0;
            Assert.Contains("The Fuel Tank is empty !", g.run("key E", "wait 5"));
            Assert.Equal(EngineState.Off, myCar.sub.engine.state);
        }

        [Fact]
        public void Job10AccelerateBrakeAndReverse()
        {
            Game g = Game.started();
            g.run("key E", "wait 60");
            Vector3 at = myCar.transform.position;
            g.run("hold UpArrow 40");
            float fast = myCar.motion.fore.speed;
            Assert.True(fast > 1f);
            Assert.True(Vector3.Distance(at, myCar.transform.position) > 1f);
            // Ten frames of DownArrow first brake the forward speed; 80 more drive it below zero,
            // so the same key also reverses.
            g.run("hold DownArrow 10");
            Assert.True(myCar.motion.fore.speed < fast);
            g.run("hold DownArrow 80");
            Assert.True(myCar.motion.fore.speed < 0f);
            myCar.motion.fore.speed = 0;                             // a bumper touches what is at its end of the car (Mini: 3 m long)
            myCar.transform.position = new Vector3(12, 0, 2.5f);     // the front 0.5 m short of a tree trunk (z 4.5 to 5.5)
            // One frame lets the contacts update, and the zeroed speed keeps the car where it was
            // placed: the pivot lies mid-car, so z 2.5 puts the front at 4.0 and the rear at 1.0.
            g.run("wait 1");
            Assert.Equal(Vector2.zero, myCar.contacts.bumpers);
            myCar.transform.position = new Vector3(12, 0, 2.9f);     // 0.1 m short
            g.run("wait 1");
            // At 0.1 m short the front already reads contact while 0.5 m did not, so the sensed
            // reach lies between the two; x of bumpers is the front, y the rear.
            Assert.Equal(new Vector2(1, 0), myCar.contacts.bumpers);
            myCar.transform.position = new Vector3(12, 0, 7.05f);    // the rear 0.05 m past the trunk
            g.run("wait 1");
            // At z 7.05 the rear end is at 5.55, just past the trunk's far face at 5.5, and only
            // the rear reads contact.
            Assert.Equal(new Vector2(0, 1), myCar.contacts.bumpers);
        }

        [Fact]
        public void Job11SteeringTurnsTheHeadingAndFrontWheels()
        {
            Game g = Game.started();
            g.run("key E", "wait 60", "hold UpArrow 20");
            float heading = myCar.transform.eulerAngles.y;
            g.run("hold LeftArrow 20");
            // Left gives a negative turn speed, and the first front wheel yaws away from zero.
            Assert.True(myCar.motion.turn.speed < 0f);
            Assert.NotEqual(0f, myCar.wheels.turn[0].transform.localEulerAngles.y);
            Assert.True(Mathf.Abs(heading - myCar.transform.eulerAngles.y) > 5f);
        }

        [Fact]
        public void Job16SwitchCarTakesTheNextCar()
        {
            Game g = Game.started();
            // N passes the player to the next car, the City Bus, and releases car 0.
            string seen = g.run("key N", "wait 5");
            Assert.Contains("Selected Car: City Bus", seen);
            Assert.Equal(CarType.Bus, myCar.type);
            Assert.True(myCar.taken);
            Assert.False(CarMaster.getCarCon(0).taken);
        }

        [Fact]
        public void Job33HudNeedlesAndTextsFollowTheCar()
        {
            Game g = Game.started();
            GuiControl gui = GuiControl.o;
            // Needle angles before the engine starts, to be compared after a minute of driving.
            float fuel = gui.fuelometer.needle.transform.localEulerAngles.z;
            float tacho = gui.tachometer.needle.transform.localEulerAngles.z;
            string seen = g.run("key E", "wait 60", "hold UpArrow 60");
            Assert.NotEqual(tacho, gui.tachometer.needle.transform.localEulerAngles.z);
            Assert.NotEqual(fuel, gui.fuelometer.needle.transform.localEulerAngles.z);
            Assert.True(gui.sprites.ringE.enabled & gui.sprites.ringUp.enabled);     // key icons light up
            Assert.False(gui.sprites.ringL.enabled);
            // Searched in the whole output, since these lines may have been printed before the
            // last run.
            Assert.Contains("Fps: ", g.output.ToString());
            Assert.Contains("value: 1000", g.output.ToString());

            // the own car's dialog slides every HUD item off the screen (by half an icon), closing it brings each back
            Transform[] hud = typeof(GuiItems).GetFields().Select(f => ((GameObject)f.GetValue(gui.items)).transform).ToArray();
            // Maps a HUD item to viewport coordinates centred on 0, so ±0.5 is the screen edge.
            System.Func<Transform, Vector3> vp = t => gui.guiCamera.WorldToViewportPoint(t.position) - new Vector3(0.5f, 0.5f, 0);
            g.run("key T", "key T", "key T", "key T", "key T", "key T", "key T", "wait 10", "tap GamePage/Hud/IconDial", "wait 120");
            // Past 0.52 across or 0.54 up and down, an item's centre lies outside the screen.
            Assert.All(hud, t => Assert.True(Mathf.Abs(vp(t).x) > 0.52f || Mathf.Abs(vp(t).y) > 0.54f, t.name));
            g.run("tap GamePage/Dialogs/Boxes/Blooms/BloomCar/Center", "wait 120");
            // After the dialog closes, every item's centre is back inside the screen.
            Assert.All(hud, t => Assert.True(Mathf.Abs(vp(t).x) < 0.5f && Mathf.Abs(vp(t).y) < 0.5f, t.name));

            Color body = gui.health.body.heart.color;
            myCar.transform.position = new Vector3(12, 0, -5);    // facing a tree at z = 5: the crash hurts the body
            // Sixty frames of throttle drive the car into the tree, and 60 more let the heart's
            // flashing end.
            g.run("hold UpArrow 60", "wait 60");
            Assert.NotEqual(body, gui.health.body.heart.color);   // after flashing, the body heart keeps the colour of its lower level
            myCar.health.gear.value = 0.5f;                       // worn wheels
            g.run("wait 2");
            // Half gear health must pick a sprite other than the first in the hearts list.
            Assert.NotSame(gui.health.gear.hearts[0], gui.health.gear.heart.sprite);    // a smaller gear heart
            seen = g.run("key Alpha4", "wait 600");                  // the self-destruct's slow motion: FPS on the unscaled clock
            Assert.Contains("PowerBoom", seen);
            // Every FPS line printed during the 600 frames stays between 28 and 32, even while the
            // game runs slowed.
            Assert.All(Regex.Matches(seen, @"Fps: (\d+)"), m => Assert.InRange(int.Parse(m.Groups[1].Value), 28, 32));
        }
    }
}
