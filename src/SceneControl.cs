/*
 * Finds the scene's stop lights and bus and gas stations at init, indexes each by its place in the
 * found array, and binds three kinetic bodies to named children. import must follow init, since it
 * writes into what init filled. Per frame only the stop lights advance, stepping their lamps round
 * four phases as time passes.
 */
using TCar.Save;
using UnityEngine;

namespace TCar
{
    // The scene's stations, stop lights, bus and toys; gravity.
    public class SceneControl : MonoBehaviour
    {
        public static SceneControl o;

        public StopLightControl[] stopLights;
        public BusStationControl[] busStations;
        public GasStationControl[] gasStations;
        public BusControl theBus;
        public BodyKinetics seeSawRoll = new BodyKinetics();
        public BodyKinetics seeSawPlank = new BodyKinetics();
        public BodyKinetics plexRingWheel = new BodyKinetics();

        void Awake() {
            o = this;
        }
        public void init() {
            stopLights = FindObjectsOfType<StopLightControl>();
            busStations = FindObjectsOfType<BusStationControl>();
            gasStations = FindObjectsOfType<GasStationControl>();
            for (int k = 0; k < stopLights.Length; k++) stopLights[k].init(k);
            for (int k = 0; k < busStations.Length; k++) busStations[k].init(k);
            for (int k = 0; k < gasStations.Length; k++) gasStations[k].init(k);
            BusControl[] buses = FindObjectsOfType<BusControl>();
            theBus = buses.Length > 0 ? buses[0] : null;
            // transform.Find gives null for a missing path, so a scene without these children
            // throws here.
            seeSawRoll.init(transform.Find("SeeSaw/Roll").gameObject);
            seeSawPlank.init(transform.Find("SeeSaw/Plank").gameObject);
            plexRingWheel.init(transform.Find("PlexRing/Wheel").gameObject);
        }
        public void import(SaveScene o) {
            seeSawRoll.import(o.seeSawRoll);
            seeSawPlank.import(o.seeSawPlank);
            plexRingWheel.import(o.plexRingWheel);
            // The saved counts index the arrays init filled, so the scene must hold at least as
            // many lights and stations as were saved.
            for (int k = 0; k < o.lCount; k++) stopLights[k].import(o.stopLights[k]);
            for (int k = 0; k < o.bCount; k++) busStations[k].import(o.busStations[k]);
            for (int k = 0; k < o.gCount; k++) gasStations[k].import(o.gasStations[k]);
        }
        public void updateFrame() {
            for (int k = 0; k < stopLights.Length; k++) stopLights[k].updateFrame();
        }
        public void setGravity(float scale) {
            // For example, gravity 9.81 at scale 0.5 gives (0, -4.905, 0), and scale 0 turns
            // gravity off.
            Physics.gravity = new Vector3(0, -GameControl.o.gravity * scale, 0);
        }
    }

    // A stop light: its lamps step to the next phase when the phase's duration has passed.
    public class StopLightControl : MonoBehaviour
    {
        public int index;
        public float timestamp;         // seconds spent in the phase, the sum of Timing.dtime in updateFrame (not in a pause)
        public StopLamps lamps = new StopLamps();

        public void init(int index) {
            this.index = index;
            timestamp = 0f;
            lamps.init(transform);
        }
        public void import(SaveStopLight o) {
            index = o.index;
            timestamp = o.timestamp;
            lamps.import(o.lamps);
        }
        public void updateFrame() {
            timestamp += Timing.dtime;
            // Resetting to 0 drops the overshoot, so with 0.3 s frames an 8 s phase switches at
            // 8.1 s; the modulo takes phase 3 back to red.
            if (timestamp >= lamps.duration) {
                timestamp = 0f;
                lamps.set((lamps.phase + 1) % 4);
            }
        }
    }

    // Phases: 0 red, 1 red and yellow, 2 green, 3 yellow. Red and green last phaseDuration.x, the others .y.
    [System.Serializable]
    public class StopLamps
    {
        public int phase;
        public float duration;
        public Vector2 phaseDuration = new Vector2(8, 2);
        public GameObject red;
        public GameObject yellow;
        public GameObject green;

        public void init(Transform tm) {
            red = tm.Find("Red").gameObject;
            yellow = tm.Find("Yellow").gameObject;
            green = tm.Find("Green").gameObject;
            set(phase);
        }
        public void import(SaveStopLamps o) {
            // phaseDuration is set before set() so the phase picks up the saved pair; the saved
            // duration then replaces the one set() chose.
            phaseDuration = o.phaseDuration;
            set(o.phase);
            duration = o.duration;
        }
        public void set(int phase) {
            this.phase = phase;
            // Even phases use .x and odd ones .y, so with the default (8, 2) phase 3 lasts 2 s.
            duration = phase % 2 == 0 ? phaseDuration.x : phaseDuration.y;
            // Red lights in phases 0 and 1, yellow in 1 and 3, and green only in 2.
            red.SetActive(phase <= 1);
            yellow.SetActive(phase % 2 == 1);
            green.SetActive(phase == 2);
        }
    }
}
