using System;
using TCar;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Rules of first-commit classes that the jobs rest on.
    public class RulesTests
    {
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
            up.move(0.25f); down.move(0.25f);
            Assert.Equal(0.5f, up.value, 3);
            Assert.False(up.reached() | down.reached());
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
            t.setGate(0, 0.5f, 1);
            t.setGate(1, 0.5f, -1);
            frame(0.4f); t.move();
            Assert.False(t.gate[0].hit | t.gate[0].inside);
            frame(0.2f); t.move();
            Assert.True(t.gate[0].hit);
            Assert.False(t.gate[1].hit);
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
            for (int i = 0; i < 200; i++) { fore.accelerate(6f, 0.1f); fore.damp(1f, 1f, 0f, 0f, 0f); }
            Assert.InRange(fore.speed, 5f, 6f);
            fore.agile = false;
            fore.speed = 0.01f;
            fore.damp(1f, 0.9f, 0.1f, 0.1f, 0.1f);
            Assert.Equal(0f, fore.speed);
        }

        [Fact]
        public void HomeProtectionChargesThePriceDifferenceOfLevels()
        {
            HomeProtection p = new HomeProtection(null);
            p.copyCosts(new[] { "0,0,1", "100,10,1", "250,20,1", "500,30,1" });
            Assert.True(p.selectLevel(+1));
            Assert.True(p.selectLevel(+1));
            Assert.Equal(250f, p.getLevelLeapCosts());
            Assert.True(p.selectLevel(+1));
            Assert.False(p.selectLevel(+1));
            Assert.Equal(3, p.select.level);
            Assert.Equal(500f, p.getLevelLeapCosts());
        }

        [Fact]
        public void StateMakerFlagsEntryTimeoutAndCallsTheStateMethod()
        {
            Engine.reset();
            Timing.init();
            StateOwner owner = new StateOwner();
            StateMaker<PanelFlow> sm = new StateMaker<PanelFlow>();
            sm.setState(PanelFlow.Inflating, owner);
            Assert.True(sm.enters());
            Assert.False(sm.enters());
            sm.method();
            Assert.Equal(1, owner.inflating);
            sm.setState(PanelFlow.Ready, 0.5f);
            sm.method();
            sm.updateValues();
            Assert.Equal(PanelFlow.Ready, sm.stateC);
            Assert.False(sm.timeout);
            frame(0.6f);
            sm.updateValues();
            Assert.True(sm.timeout);
        }

        class StateOwner
        {
            public int inflating;
            void flowInflating() { inflating++; }
        }

        [Fact]
        public void TimingKeepsRunningWhileSimPauses()
        {
            Engine.reset();
            Timing.init();
            Timing.setTimeScale(0);
            frame(0.1f);
            Assert.Equal(0.1f, Timing.dtime, 4);
            Time.timeScale = 0.5f;
            frame(0.1f);
            Assert.Equal(0.05f, Timing.dtime, 4);
            Assert.Equal(0.15f, Timing.ctime, 4);
            Time.timeScale = 1f;
        }

        [Fact]
        public void GuiTextShowsAMessageForItsTimeOnly()
        {
            Engine.reset();
            Timing.init();
            GameObject texter = new GameObject("Texter");
            foreach (string n in new[] { "Head", "Mid", "Foot1", "Foot2" })
            {
                GameObject line = new GameObject(n);
                line.AddComponent<TextMesh>();
                line.transform.parent = texter.transform;
            }
            GuiText.init(texter);
            GuiText.pop(GuiText.Pos.Head, 1f, "Game Running >>");
            GuiText.pop(GuiText.Pos.Foot1, -1f, "> Mini <");
            frame(0.6f); GuiText.updateFrame();
            Assert.Equal("Game Running >>", GuiText.lines[0].tmesh.text);
            frame(0.6f); GuiText.updateFrame();
            Assert.Equal("", GuiText.lines[0].tmesh.text);
            Assert.Equal("> Mini <", GuiText.lines[2].tmesh.text);
        }

        [Fact]
        public void ColorGradeBlendsTheAddedColours()
        {
            ColorGrade g = new ColorGrade();
            g.add(Color.black);
            g.add(new Color(1f, 0f, 0f, 1f));
            g.add(Color.white);
            Assert.Equal(0.5f, g.color(0.25f).r, 3);
            Assert.Equal(0f, g.color(0.25f).g, 3);
            Assert.Equal(1f, g.color(2f).g, 3);
        }

        [Fact]
        public void SaveTimeStampsNameTheGameFiles()
        {
            DateTime t = new DateTime(2026, 12, 10, 14, 5, 9, 42);
            string stamp = SaveTime.toFileStamp(SaveTime.toLongTime(t));
            Assert.Equal("_20261210_140509_042", stamp);
            Assert.True(SaveTime.toLongTime(t.AddSeconds(1)) > SaveTime.toLongTime(t));
        }

        [Fact]
        public void ObjectLoaderGivesNullForAbsentPathsAndChildrenInOrder()
        {
            Engine.reset();
            GameObject root = new GameObject("SceneStatic");
            GameObject shells = new GameObject("Shells");
            shells.transform.parent = root.transform;
            foreach (string n in new[] { "None", "B", "A" }) new GameObject(n).transform.parent = shells.transform;
            Assert.Same(shells.transform, ObjectLoader.findTransform("SceneStatic/Shells/"));
            Assert.Null(ObjectLoader.findTransform("SceneStatic/Nothing"));
            Assert.Null(ObjectLoader.loadGameObject(root.transform, "Shells/Text"));
            GameObject[] kids = ObjectLoader.loadGameObjects(root.transform, "Shells");
            Assert.Equal(new[] { "None", "B", "A" }, Array.ConvertAll(kids, k => k.name));
        }
    }
}
