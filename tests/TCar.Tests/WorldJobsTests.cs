using System.Collections.Generic;
using TCar;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Jobs 31 and 32 and the camera following the player's car, played through the host example.
    public class WorldJobsTests
    {
        [Fact]
        public void Job31GuysRideTheBusFromStopToStopAndStartAgain()
        {
            Game g = Game.started();
            BusControl bus = SceneControl.o.theBus;
            GuyControl[] guys = CrowdControl.o.guys;
            g.run("key N", "wait 150");
            Assert.All(guys, x => Assert.Equal(GuyPhase.WaitForBus, x.phase));
            bus.transform.position = new Vector3(8, 0, 20);     // stopped at BusStop0, doors closed
            g.run("wait 60");
            Assert.All(guys, x => Assert.Equal(GuyPhase.EnterBus, x.phase));
            string seen = g.run("key D", "wait 90");
            Assert.Contains("sound BusGuyEnters10", seen);
            Assert.Contains("value: 1010", seen);
            Assert.Equal(2, bus.guys.count);
            Assert.All(guys, x => Assert.False(x.gameObject.activeSelf));

            g.run("key D", "wait 60");
            bus.transform.position = new Vector3(8, 0, 50);     // at BusStop1
            seen = g.run("wait 10", "key D", "wait 90");
            Assert.Contains("sound BusGuyLeaves10", seen);
            Assert.Contains("value: 1030", seen);
            Assert.Equal(0, bus.guys.count);
            Assert.All(guys, x => Assert.Equal(GuyPhase.LeaveBus, x.phase));
            seen = g.run("wait 360");                          // a new trip from the stop they left at: the open bus there
            Assert.All(guys, x => Assert.Equal(1, x.trip.bstop1.index));
            Assert.Contains("sound BusGuyEnters10", seen);
            Assert.Equal(2, bus.guys.count);
        }

        [Fact]
        public void Job32StopLightsCycleTheirPhases()
        {
            Game g = Game.started();
            StopLamps lamps = SceneControl.o.stopLights[0].lamps;
            List<int> phases = new List<int> { lamps.phase }, at = new List<int> { 0 };
            for (int f = 10; f <= 660; f += 10)
            {
                g.run("wait 10");
                if (f == 330) g.run("key P", "wait 300", "key P");     // a 10 s pause in the green
                if (lamps.phase != phases[phases.Count - 1]) { phases.Add(lamps.phase); at.Add(f); }
                if (lamps.phase == 2) Assert.True(lamps.green.activeSelf && !lamps.red.activeSelf && !lamps.yellow.activeSelf);
            }
            Assert.Equal(new[] { 0, 1, 2, 3, 0 }, phases);
            Assert.InRange(at[2] - at[1], 60, 70);                  // 2 s, 8 s, 2 s of play (frames of 1/30 s)
            Assert.InRange(at[3] - at[2], 240, 250);
            Assert.InRange(at[4] - at[3], 60, 70);
            Assert.True(lamps.red.activeSelf && !lamps.green.activeSelf);
        }

        [Fact]
        public void MainCameraKeepsNearAndBehindTheDrivingCar()
        {
            Game g = Game.started();
            Transform car = CarMaster.getMyCar().cc.transform, cam = CameraControl.o.mainCam.tm;
            Vector3 from = car.position;
            g.run("key E", "wait 60", "hold UpArrow 60", "hold LeftArrow 10", "hold UpArrow 30");
            Vector3 d = cam.position - car.position;
            Assert.True(Vector3.Distance(from, car.position) > 5f);
            Assert.True(d.magnitude < 12f);
            Assert.True(Vector3.Dot(d, car.forward) < -2f);
        }
    }
}
