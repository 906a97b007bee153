using System.Collections.Generic;
using TCar.Save;
using UnityEngine;

namespace TCar
{
    // The main camera follows the player's car (or spirals around a nuked one); the sky camera turns with it.
    public class CameraControl : MonoBehaviour
    {
        public static CameraControl o;

        public CamMain mainCam = new CamMain();
        public CamSky skyCam = new CamSky();
        public CamSpiral spiral = new CamSpiral();
        public bool canned;             // the paused game shows a screenshot: the camera holds still

        void Awake() {
            o = this;
        }
        public void init() {
            CamSpiral.o = spiral;
            mainCam.init();
            skyCam.init();
        }
        public void start(GameCar car) {
            mainCam.setTarget(car);
            // The first follow jumps behind the new car instead of easing in from wherever the
            // camera was.
            mainCam.freeze = 1;
        }
        public void import(SaveCam o) {
            mainCam.tm.position = o.tm.position;
            mainCam.tm.rotation = o.tm.rotation;
        }
        public void updateFrame() {
            if (canned) {
                return;
            }
            float dt = Timing.dtime;
            if (spiral.live) {
                spiral.update(mainCam.tm, dt);
            } else {
                mainCam.follow(dt);
            }
            // The shake rotates on top of the aimed rotation. follow and the spiral both call
            // LookAt every frame, so shakes never pile up from frame to frame.
            mainCam.shaker.apply(mainCam.tm, dt);
            // The sky camera copies the rotation after the shake, so the sky shakes with the view.
            skyCam.cam.transform.rotation = mainCam.tm.rotation;
        }
        // V: next view
        public void applyInputs(CarActions.KeyInput key) {
            if (key.down > 0) {
                // Wraps to view 0 after the last entry.
                mainCam.view = (mainCam.view + 1) % mainCam.views.Length;
            }
        }
        public void setCanCamera(bool on) {
            canned = on;
        }
        // 1: spiral around the car, 0: back to following
        public void setCamSpiral(int on, GameCar car) {
            if (on > 0) {
                spiral.start(car, mainCam.tm);
            } else {
                spiral.live = false;
                // Leaving the spiral snaps the camera back behind the car instead of easing in
                // from the spiral's far, high point.
                mainCam.freeze = 1;
            }
        }
    }

    [System.Serializable]
    public class CamMain
    {
        public Camera cam;
        public Transform tm;
        public CamTarget target = new CamTarget();
        public CamShaker shaker = new CamShaker();
        // views: (side, height, distance behind the car); V cycles them
        public Vector3[] views = { new Vector3(0, 2.2f, 5.5f), new Vector3(0, 1.4f, 3.2f), new Vector3(0, 7, 9) };
        public int view;
        public float look = 0.8f;       // aimed height above the car
        public float ease = 4;          // share of the way per second
        public int freeze;              // > 0: the next frame jumps to the car instead of easing
        public Vector3 menuPos;
        public Quaternion menuRot;

        public void init() {
            tm = cam.transform;
            menuPos = tm.position;
            menuRot = tm.rotation;
        }
        public void setTarget(GameCar car) {
            target.car = car;
            target.tm = car.cc.transform;
        }
        public void jumpMenuPos() {
            tm.position = menuPos;
            tm.rotation = menuRot;
        }
        public void follow(float dt) {
            Transform ct = target.tm;
            Vector3 back = Vector3.ProjectOnPlane(ct.forward, Vector3.up).normalized;
            Vector3 v = views[view];
            // The distance behind the car grows with eased speed: at target.speed 1, view 0's 5.5
            // m becomes 8.25 m. back is forward flattened onto the ground plane, so a pitched car
            // does not tilt the offset.
            Vector3 aim = ct.position + ct.right * v.x + Vector3.up * v.y - back * v.z * (1 + target.speed * 0.5f);
            // The factor dt * ease moves a share of the remaining gap each frame: at ease 4 and 60
            // fps that is 1/15. When freeze is set, the factor is 1 and the camera lands on the
            // aim.
            tm.position = Vector3.Lerp(tm.position, aim, freeze > 0 ? 1 : Mathf.Clamp01(dt * ease));
            tm.LookAt(ct.position + Vector3.up * look);
            // freeze lasts a single follow call; every caller that wants a jump must set it again.
            freeze = 0;
        }
    }

    [System.Serializable]
    public class CamTarget
    {
        public GameCar car;
        public Transform tm;
        public float speed;             // the car's speed as a share of its top speed, eased

        public void updateSpeed() {
            CarMotionAxis fore = car.cc.motion.fore;
            // Abs makes reversing count the same as going forward. Eases toward the target at a
            // factor of dtime * 2 per frame.
            speed = Mathf.Lerp(speed, Mathf.Abs(fore.speed) / fore.limit.y, Mathf.Clamp01(Timing.dtime * 2));
        }
    }

    [System.Serializable]
    public class CamSky
    {
        public Camera cam;
        public Color bcolor;            // the sky's own background colour

        public void init() {
            bcolor = cam.backgroundColor;
        }
    }

    // Sum of decaying swings added to the main camera's rotation.
    [System.Serializable]
    public class CamShaker
    {
        [System.Serializable]
        public class Shake
        {
            public int axis;            // 0 pitch, 1 yaw, 2 roll
            public float amp;           // degrees
            public float freq;          // radians per second
            public float damp;          // amplitude decay per second
            public float phase;         // radians
            public float life;          // seconds left
            public float time;
        }
        public List<Shake> shakes = new List<Shake>();

        // dir: sign of the first swing; amp: tenths of a degree; phase: degrees; life: frames at 60 fps
        public void add(int axis, int dir, int amp, int freq, int damp, int phase, int life) {
            // Example: dir -1, amp 15, phase 90, life 30 gives -1.5 degrees, π/2 radians, and 0.5
            // s.
            shakes.Add(new Shake { axis = axis, amp = dir * amp * 0.1f, freq = freq, damp = damp,
                                   phase = phase * Mathf.Deg2Rad, life = life / 60f });
        }
        public void apply(Transform tm, float dt) {
            float[] r = new float[3];
            // Walks backwards so that RemoveAt does not shift the next unvisited entry into the
            // slot already passed.
            for (int k = shakes.Count - 1; k >= 0; k--) {
                Shake s = shakes[k];
                s.time += dt;
                // Time advances before the check, so an expired shake adds nothing on its last
                // frame.
                if (s.time >= s.life) {
                    shakes.RemoveAt(k);
                    continue;
                }
                // Shakes on the same axis add up. axis must be 0, 1 or 2 to index r.
                r[s.axis] += s.amp * (float)System.Math.Exp(-s.damp * s.time) * Mathf.Sin(s.freq * s.time + s.phase);
            }
            tm.Rotate(r[0], r[1], r[2]);
        }
    }

    // CarNuker's camera: circles the car's place, drifting outwards and up, looking at it.
    [System.Serializable]
    public class CamSpiral
    {
        public static CamSpiral o;

        public bool live;
        public Vector3 center;
        public float angle;             // radians around the centre
        public float radius;
        public float height;
        public float aspeed1 = 1.2f;    // radians per second at the start
        public float aspeed2;           // radians per second now
        public float rspeed = 1.5f;     // metres per second outwards
        public float hspeed = 0.5f;     // metres per second upwards

        public void start(GameCar car, Transform cam) {
            live = true;
            center = car.cc.transform.position;
            Vector3 d = cam.position - center;
            // Atan2(x, z) matches the Sin/Cos pair in update, so the spiral starts from the
            // camera's current place.
            angle = Mathf.Atan2(d.x, d.z);
            radius = new Vector2(d.x, d.z).magnitude;
            height = d.y;
            // Each start resets the turn rate to its starting value.
            aspeed2 = aspeed1;
        }
        public void update(Transform cam, float dt) {
            angle += aspeed2 * dt;
            radius += rspeed * dt;
            height += hspeed * dt;
            cam.position = center + new Vector3(Mathf.Sin(angle) * radius, height, Mathf.Cos(angle) * radius);
            // Looks at the car's position at the time start was called, not at where the car is
            // now.
            cam.LookAt(center);
        }
    }
}
