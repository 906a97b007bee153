using TCar.Save;
using UnityEngine;

namespace TCar
{
    // The pedestrians (GuyControl children of this object); each starts a bus trip on the first running frame,
    // once SceneControl has its bus and bus stops.
    public class CrowdControl : MonoBehaviour
    {
        public static CrowdControl o;

        public GuyControl[] guys;
        public bool started;

        void Awake() {
            o = this;
        }
        public void init() {
            guys = gameObject.GetComponentsInChildren<GuyControl>();
        }
        /// <summary>
        /// start() runs first so every guy gets its bus-trip setup before the saved state
        /// overwrites it. The started flag then makes later start() calls no-ops.
        /// </summary>
        public void import(SaveCrowd o) {
            start();
            // o.guys must hold an entry for each child guy, in the order GetComponentsInChildren
            // returned them.
            for (int k = 0; k < guys.Length; k++) guys[k].import(o.guys[k]);
        }
        public void updateFrame() {
            start();
            for (int k = 0; k < guys.Length; k++) guys[k].updateFrame();
        }
        void start() {
            if (started) return;
            started = true;
            for (int k = 0; k < guys.Length; k++) {
                guys[k].start();
                guys[k].startStory(GuyStory.BusTrip);
            }
        }
    }

    // A guy's or the bus's way: find holds the nearest bus stop, goal is what to walk to.
    [System.Serializable]
    public class SceneRouter
    {
        public GameObject gob;
        public SceneGoal find = new SceneGoal();
        public SceneGoal goal = new SceneGoal();

        public void init(GameObject gob) {
            this.gob = gob;
            // Each router creates its own goal object, named after gob. It starts at gob's
            // position with range 0.
            goal.pointer = new GameObject(gob.name + "Goal");
            goal.pointer.transform.position = gob.transform.position;
            setGoal(goal.pointer, SceneGoalType.Other, 0f);
        }
        public void findNextGoal(SceneGoalType type) {
            find.type = type;
            find.go = null;
            find.bstop = null;
            // Infinity lets the first stop found win. For other types, or with no stations,
            // find.go stays null and updateFoundGoal leaves goal unchanged.
            find.distanc = Mathf.Infinity;
            if (type != SceneGoalType.BusStop) return;
            foreach (BusStationControl bs in SceneControl.o.busStations) {
                float d = Vector3.Distance(bs.transform.position, gob.transform.position);
                if (d < find.distanc) {
                    find.distanc = d;
                    find.bstop = bs;
                    find.go = bs.gameObject;
                }
            }
        }
        public void updateFoundGoal(SceneGoalType type) {
            if (find.type == type && find.go != null) {
                goal.type = type;
                goal.go = find.go;
                goal.bstop = find.bstop;
            }
        }
        public void setGoal(GameObject go, SceneGoalType type, float range) {
            goal.type = type;
            goal.go = go;
            goal.range = range;
        }
    }

    [System.Serializable]
    public class SceneGoal
    {
        public SceneGoalType type;
        public GameObject go;
        public BusStationControl bstop;
        public GameObject pointer;      // the router's own free goal point
        public float distanc;
        public bool reached;
        public float range;             // how near to come: 1 while the bus still moves, 0 right up to the door
    }

    [System.Serializable]
    public struct GuyNode
    {
        public GameObject gob;
        public float ax;                // swing angle, degrees
    }
}
