/*
 * Exercises engine classes directly, without the Game host: a panel tween, a timer with gates, one
 * motion axis and the home cost tables. Tests that read the clock first reset Engine and Timing,
 * then advance time only through frame, so every step reaches both in the same order.
 */
using TCar;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Rules of first-commit classes that the jobs rest on.
    public class RulesTests
    {
        /// <summary>
        /// Steps the engine by dt before Timing takes the new frame; every clock-dependent test
        /// here advances time only this way.
        /// </summary>
        static void frame(float dt)
        {
            Engine.step(dt);
            Timing.updateFrame();
        }

        [Fact]
        public void PanelTweenReachesItsAimInEitherDirection()
        {
            PanelTween up = new PanelTween(), down = new PanelTween();
            up.set(0f, 1f, 2f, true);
            down.set(1f, 0f, 2f, true);
            // The third argument of set acts as a rate: a move of 0.25 carries up 2 × 0.25 = 0.5
            // of its span, so neither tween has reached its aim yet.
            up.move(0.25f); down.move(0.25f);
            Assert.Equal(0.5f, up.value, 3);
            Assert.False(up.reached() | down.reached());
            // A further 0.5 would take each tween 1.0 past the 0.5 it still lacks, yet down must
            // end exactly on 0, so a move never overshoots its aim.
            up.move(0.5f); down.move(0.5f);
            Assert.True(up.reached() & down.reached());
            Assert.Equal(0f, down.value);
        }

        [Fact]
        public void CarTimerGateHitsOnlyWhenPassedInItsDirection()
        {
            Engine.reset();
            Timing.init();
            CarTimer t = new CarTimer { speed = 1f };
            // Both gates sit at 0.5 but face opposite ways; with speed 1 the timer reads 0.4, 0.6
            // and 0.8 after the three frames below.
            t.setGate(0, 0.5f, 1);
            t.setGate(1, 0.5f, -1);
            frame(0.4f); t.move();
            Assert.False(t.gate[0].hit | t.gate[0].inside);
            frame(0.2f); t.move();
            Assert.True(t.gate[0].hit);
            Assert.False(t.gate[1].hit);
            // From 0.6 to 0.8 no gate is crossed, so hit clears while inside stays set: hit lasts
            // only for the frame of the crossing.
            frame(0.2f); t.move();
            Assert.False(t.gate[0].hit);
            Assert.True(t.gate[0].inside);
        }

        [Fact]
        public void CarMotionAxisStaysWithinItsLimits()
        {
            Engine.reset();
            Timing.init();
            frame(1f / 60f);
            CarMotionAxis fore = new CarMotionAxis { limit = new Vector2(-2f, 6f) };
            // 200 steps of accelerating toward 6 while damping must settle between 5 and the upper
            // limit of 6, never past it.
            for (int i = 0; i < 200; i++) { fore.accelerate(6f, 0.1f); fore.damp(1f, 1f, 0f, 0f, 0f); }
            Assert.InRange(fore.speed, 5f, 6f);
            fore.agile = false;
            fore.speed = 0.01f;
            // Once agile is off, a leftover speed of 0.01 is damped all the way to exactly zero
            // instead of only shrinking.
            fore.damp(1f, 0.9f, 0.1f, 0.1f, 0.1f);
            Assert.Equal(0f, fore.speed);
        }

        [Fact]
        public void HomeProtectionChargesThePriceDifferenceOfLevels()
        {
            HomeProtection p = new HomeProtection(null);
            // Four cost rows give levels 0 to 3, so a fourth step up fails and the level stays at
            // 3.
            p.copyCosts(new[] { "0,0,1", "100,10,1", "250,20,1", "500,30,1" });
            Assert.True(p.selectLevel(+1));
            Assert.True(p.selectLevel(+1));
            // Nothing is bought, so the leap starts at level 0, whose price is 0: level 2 costs
            // 250 − 0 = 250, and level 3 later costs 500.
            Assert.Equal(250f, p.getLevelLeapCosts());
            Assert.True(p.selectLevel(+1));
            Assert.False(p.selectLevel(+1));
            Assert.Equal(3, p.select.level);
            Assert.Equal(500f, p.getLevelLeapCosts());
        }

        [Fact]
        public void HomeCostsReadDotDecimalsInAnyCulture()
        {
            System.Globalization.CultureInfo was = System.Globalization.CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma, the same sign that splits the fields,
            // so "50.5" must still be read as 50.5; finally restores the culture for the tests
            // that follow.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                HomeMaintenance m = new HomeMaintenance(null);
                m.copyCosts(new[] { "0,25,1", "50.5,50,0.5", "100,100,1", "200,125,1" });
                Assert.Equal(50.5f, m.levelInfo[1].price);
                Assert.Equal(0.5f, m.levelInfo[1].pscale);
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = was; }
        }
    }
}
