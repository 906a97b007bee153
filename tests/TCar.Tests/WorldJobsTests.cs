/*
 * Plays the bus and traffic-light jobs through the host example and checks the world's own
 * objects, which SceneControl and CrowdControl expose as shared statics. The bus test chains
 * boarding, riding and alighting into one trip, then waits for the guys to begin the next trip by
 * themselves. The light test samples the phase every 10 frames, so each change time is known only
 * to within 10 frames.
 */
using System.Collections.Generic;
using TCar;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Jobs 31 and 32, played through the host example.
    public class WorldJobsTests
    {
        [Fact]
        public void Job31GuysRideTheBusFromStopToStopAndStartAgain()
        {
            Game g = Game.started();
            BusControl bus = SceneControl.o.theBus;
            GuyControl[] guys = CrowdControl.o.guys;
            // N switches to the bus and E starts it; in 150 frames every guy reaches the phase of
            // waiting at a stop.
            g.run("key N", "key E", "wait 150");
            Assert.All(guys, x => Assert.Equal(GuyPhase.WaitForBus, x.phase));
            g.run("hold UpArrow 60", "wait 30", "hold UpArrow 20", "wait 60");     // driven to BusStop0, stopped, doors closed
            Assert.All(guys, x => Assert.Equal(GuyPhase.EnterBus, x.phase));
            // With the bus stopped at the stop, D lets both guys board; the boarded guys are
            // hidden, not just counted.
            string seen = g.run("key D", "wait 90");
            Assert.Contains("sound BusGuyEnters10", seen);
            Assert.Contains("value: 1010", seen);
            Assert.Equal(2, bus.guys.count);
            Assert.All(guys, x => Assert.False(x.gameObject.activeSelf));

            // D again before driving, then 100 frames forward and 20 of braking bring the bus to
            // BusStop1.
            g.run("key D", "wait 60", "hold UpArrow 100", "hold DownArrow 20", "wait 30");     // on to BusStop1
            seen = g.run("key D", "wait 120");
            Assert.Contains("sound BusGuyLeaves10", seen);
            Assert.Contains("value: 1030", seen);
            Assert.Equal(0, bus.guys.count);
            Assert.All(guys, x => Assert.Equal(GuyPhase.LeaveBus, x.phase));
            // Each guy has walked more than 1.5 m from the door trigger after alighting.
            Assert.All(guys, x => Assert.True(Vector3.Distance(x.transform.position, bus.doorTrigger.transform.position) > 1.5f));     // walked away from the door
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
            // phases holds each distinct phase in the order it appears, and at holds the frame
            // count at which it was first seen, starting with phase and frame 0.
            List<int> phases = new List<int> { lamps.phase }, at = new List<int> { 0 };
            for (int f = 10; f <= 660; f += 10)
            {
                g.run("wait 10");
                if (f == 330) g.run("key P", "wait 300", "key P");     // a 10 s pause in the green
                // Paused frames are not added to f, so if the lights kept counting through the
                // pause, the green would end about 300 frames early and the 240 to 250 check would
                // fail.
                if (lamps.phase != phases[phases.Count - 1]) { phases.Add(lamps.phase); at.Add(f); }
                if (lamps.phase == 2) Assert.True(lamps.green.activeSelf && !lamps.red.activeSelf && !lamps.yellow.activeSelf);
            }
            // Exactly one full cycle fits into 660 frames of play, ending back on phase 0.
            Assert.Equal(new[] { 0, 1, 2, 3, 0 }, phases);
            Assert.InRange(at[2] - at[1], 60, 70);                  // 2 s, 8 s, 2 s of play (frames of 1/30 s)
            Assert.InRange(at[3] - at[2], 240, 250);
            Assert.InRange(at[4] - at[3], 60, 70);
            // Phase 0 shows red with green off.
            Assert.True(lamps.red.activeSelf && !lamps.green.activeSelf);
        }
    }
}
