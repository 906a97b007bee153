using System.Collections.Generic;
using TCar;
using UnityEngine;
using Xunit;

namespace TCar.Tests
{
    // Rules of the controllers and pools that GameControl runs each frame.
    public class ControllerTests
    {
        static GameObject child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        [Fact]
        public void PoolFreeingDuringAWalkVisitsEveryUsedItem()
        {
            Bons<string> pool = new Bons<string>();
            pool.init(null, 5);
            for (int i = 0; i < 5; i++) pool.fill(i, "c" + i);
            for (int i = 0; i < 4; i++) pool.take();
            Assert.Single(pool.free);
            List<string> seen = new List<string>();
            for (LinkedListNode<string> node = pool.used.First; node != null; node = node.Next)
            {
                seen.Add(node.Value);
                if (node.Value != "c2") pool.freeOne(node.Value);
            }
            Assert.Equal(new[] { "c0", "c1", "c2", "c3" }, seen);
            Assert.Equal(4, pool.free.Count);
            Assert.Equal("c2", Assert.Single(pool.used));
            Assert.Equal("c4", pool.take());
        }

        [Fact]
        public void GravityFollowsTheGameScale()
        {
            Engine.reset();
            new GameObject("GameControl").AddComponent<GameControl>();
            SceneControl sc = new GameObject("SceneControl").AddComponent<SceneControl>();
            sc.setGravity(0.5f);
            Assert.Equal(-3.27f, Physics.gravity.y, 3);
            SceneControl.o.setGravity(1f);
            Assert.Equal(-6.54f, Physics.gravity.y, 3);
        }

        [Fact]
        public void AGuysRouteChoosesTheNearestBusStop()
        {
            Engine.reset();
            SceneControl sc = new GameObject("SceneControl").AddComponent<SceneControl>();
            BusStationControl far = new GameObject("BusStop1").AddComponent<BusStationControl>();
            BusStationControl near = new GameObject("BusStop2").AddComponent<BusStationControl>();
            far.transform.position = new Vector3(40, 0, 0);
            near.transform.position = new Vector3(-10, 0, 5);
            sc.busStations = new[] { far, near };
            GameObject guy = new GameObject("Guy");
            SceneRouter router = new SceneRouter();
            router.init(guy);
            router.findNextGoal(SceneGoalType.BusStop);
            router.updateFoundGoal(SceneGoalType.BusStop);
            Assert.Same(near, router.goal.bstop);
            Assert.Equal(SceneGoalType.BusStop, router.goal.type);
        }
    }
}
