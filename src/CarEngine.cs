/*
 * Runs the car engine as a four-state machine (Off, Starting, Running and Stopping), paced by a
 * CarTimer whose gates trigger sounds and transitions. It also mixes the looping motor and brake
 * sounds from pedal and speed data on the owning CarControl. init must run first, because the
 * other methods reach the car through cc and addSound parents new sources under the object that
 * init finds. A start or stop request is raised by setting stateChange and consumed by
 * updateStateEves, which also turns the fuel tank's pending action into the fueled flag.
 * updateSounds only changes volumes and pitches once setState has switched devs.engine.isOn on.
 */
using UnityEngine;
using System;

namespace TCar {
[Serializable]
public class CarEngine {
    public bool fueled;
    /// <summary>
    /// A toggle request: it starts the engine from Off or stops it from Running. updateStateEves
    /// clears it on each call, so a request arriving during Starting or Stopping is dropped.
    /// </summary>
    public bool stateChange;
    /// <summary>
    /// Multipliers set by setPitches and applied to the idling and driving pitch in updateSounds.
    /// </summary>
    public float pitchScale1;
    public float pitchScale2;
    public EngineState state;
    public CarTimer timer;
    public GameObject outlet;
    // Sounds //
    public GameObject audiosNew;
    public AudioSource motorIgnite;
    public AudioSource motorUproar;
    public AudioSource motorIdling;
    public AudioSource motorDriving;
    public AudioSource motorStopping;
    public AudioSource motorBraking;

    private CarControl cc;
 
    public CarEngine() {
        timer = new CarTimer();
    }

    /// <summary>
    /// Transform.Find returns null for a missing path, so a car without Complex/Exhaust/Outlet
    /// fails here on .gameObject.
    /// </summary>
    public void init(CarControl control) {
        cc = control;
        fueled = true;
        stateChange = false;
        state = EngineState.Off;
        audiosNew = GameObject.Find("SceneDynamic/CarSounds");
        outlet = cc.transform.Find("Complex/Exhaust/Outlet").gameObject;
        pitchScale1 = 1;
        pitchScale2 = 1;
    }

    public void reset() {
        setState (EngineState.Off);
        setSounds (false);
    }

    /// <summary>
    /// The saved engine data is ignored; loading just returns the engine to Off with its loops
    /// stopped.
    /// </summary>
    public void import (Save.SaveEngine save) {
        reset ();
    }

    /// <summary>
    /// Only a starting or running engine is sent to Stopping; Off and Stopping are left as they
    /// are.
    /// </summary>
    public void makeStop() {
        if (state == EngineState.Starting | state == EngineState.Running) {
            setState (EngineState.Stopping);
        }
    }

    public void updateTimer() {
        timer.move();
    }

    public void updateStateEves() {
        // The local copy fixes the state seen at entry, so a setState in one branch cannot trigger
        // a later branch in the same call. At most one transition happens per call.
        EngineState state = this.state;
        float sLevel = cc.devs.sound.level;
        int actTank = cc.tank.fuel.action;
        // With a start request, the tank decides: a fuel level of 0 gives actTank -1, so the
        // engine stays Off, fueled becomes false and the empty-car text pops up below.
        if (state == EngineState.Off) {
            if (stateChange) {
                actTank = cc.tank.fuel.level > 0 ? 1 : -1;
                if (actTank > 0) {
                    setState (EngineState.Starting);
                }
            }
        }
        if (state == EngineState.Starting) {
            if (timer.gate[1].hit) {
                Sounds.play (motorUproar, sLevel);
            }
            if (timer.gate[8].hit) {
                setState (EngineState.Running);
            }
        }
        if (state == EngineState.Running) {
            if (stateChange | !fueled) {
                setState (EngineState.Stopping);
            }
        }
        if (state == EngineState.Stopping) {
            if (timer.gate[2].hit) {
                Sounds.stop (motorDriving);
                Sounds.stop (motorIdling);
            }
            if (timer.gate[3].hit) {
                Sounds.play (motorStopping, sLevel);
            }
            if (timer.gate[0].hit) {
                setState (EngineState.Off);
            }
        }
        stateChange = false;
        // A nonzero tank action is consumed here and reset to 0. Positive sets fueled and negative
        // clears it, and the Running branch turns a cleared flag into a stop on the next call.
        if (actTank != 0) {
            cc.tank.fuel.action = 0;
            if (actTank > 0) {
                fueled = true;
            }
            if (actTank < 0) {
                fueled = false;
                GuiText.pop (GuiText.Text.CarEmpty);
            }
        }
    }

    private void setState(EngineState newState) {
        float tdir = 1;
        state = newState;
        float sLevel = cc.devs.sound.level;
        // Starting does not move the timer value. A start after Off runs forward from gate 0, and
        // a stop during a start runs backward from wherever the timer is.
        if (newState == EngineState.Starting) {
            timer.speed = tdir;
            Sounds.play (motorIgnite, sLevel);
        }
        // Running pins the timer at gate 8 and halts it. Switching isOn here is what lets
        // updateSounds work.
        if (newState == EngineState.Running) {
            timer.value = timer.gate[8].pos;
            timer.speed = 0;
            Sounds.loop (motorIdling, 1);
            Sounds.loop (motorDriving, 0.5f);
            Sounds.loop (motorBraking, 0);
            cc.devs.engine.isOn = true;
        }
        if (newState == EngineState.Stopping) {
            timer.speed = - tdir;
        }
        if (newState == EngineState.Off) {
            timer.value = timer.gate[0].pos;
            timer.speed = 0;
            Sounds.stop (motorBraking);
            cc.devs.engine.isOn = false;
        }
        timer.update();
    }

    public void updateSounds() {
        if (GameSetup.Audio.disabled) {
            return;
        }
        CarDevices devs = cc.devs;
        if (!devs.engine.isOn | !devs.sound.isOn) {
            return;
        }
        float dt = Timing.dtime;
        float sLevel = devs.sound.level;
        bool accelOn = devs.engine.pedal > 0;
        // atLimit compares the signed speed, while speedVal uses its magnitude, so reversing never
        // counts as being at the limit.
        bool atLimit = cc.motion.fore.speed >= cc.motion.fore.limit.y;
        float speedVal = Mathf.Abs( cc.motion.fore.speed ) / cc.motion.fore.limit.y;
        // Idle volume and pitch ramp per second and are stored back on devs.engine for the next
        // call. Example with the pedal down below the limit and dt 0.02: volume 0.8 becomes 0.82
        // and pitch 1.0 becomes 1.01. With the pedal released, they fall by 0.008 and 0.005, kept
        // within 0.7 to 1 and 1 to 1.2.
        float eLift = accelOn ? 0.5f : -0.25f;
        float eDrag = accelOn & !atLimit ? 1 : -0.4f;
        float rVol = Mathf.Clamp( devs.engine.volume + eDrag * dt, 0.7f, 1 );
        float rPit = Mathf.Clamp( devs.engine.pitch + eLift * dt, 1, 1.2f );
        float mLim = Mathf.Clamp( speedVal, 0, 1 );
        // At half the speed limit, the driving loop gets volume 0.175 times sLevel and pitch 1.15
        // times pitchScale2.
        float pVal = Mathf.Clamp( speedVal, 0, 1 ) * 0.3f + 1;
        // apply sound:
        motorIdling.volume = sLevel * rVol * 0.55f;
        motorIdling.pitch = rPit * this.pitchScale1;
        motorDriving.volume = sLevel * mLim * 0.35f;
        motorDriving.pitch = pVal * this.pitchScale2;
        // prepare next:
        devs.engine.volume = rVol;
        devs.engine.pitch = rPit;

        bool brakeOn = devs.brakes.pedal > 0;
        float speedNow = cc.motion.fore.speed;
        // Deceleration is the change in forward speed since the previous call, divided by dt. The
        // brake loop swells at 6 per second only while braking, moving forward and with acceNow
        // below -1; otherwise it fades at 2 per second.
        float acceNow = ( cc.motion.fore.speed - devs.brakes.foreSpeed ) / dt;
        float bLift = (brakeOn & speedNow > 0 & acceNow < -1) ? 6f : -2;
        float bVol = Mathf.Clamp( devs.brakes.volume + bLift * dt, 0, 1 );
        motorBraking.volume = sLevel * bVol * 0.7f;
        devs.brakes.volume = bVol;
        devs.brakes.foreSpeed = cc.motion.fore.speed;
    }

    public void setSounds(bool on) {
        if (on) {
            Sounds.loop (motorIdling, 0);
            Sounds.loop (motorDriving, 0);
            Sounds.loop (motorBraking, 0);
        } else {
            Sounds.stop (motorIdling);
            Sounds.stop (motorDriving);
            Sounds.stop (motorBraking);
        }
    }

    /// <summary>
    /// Only config 0 places gates. A forward run passes 0.4 (uproar) and reaches 1.4 (Running), and
    /// a backward run from 1.4 passes 1 (stopping sound), 0.5 (loops stop) and 0 (Off).
    /// </summary>
    public void initTimings(int config) {
        // state machine:
        // 8 starting - starting into running
        // 1 uproar sound while starting
        // 2, 3 stopping - sounds while stopping
        // 0 offline
        if (config == 0) {
            timer.setGate (0, 0, -1);
            timer.setGate (1, 0.4f, 1);
            timer.setGate (2, 0.5f, -1);
            timer.setGate (3, 1, -1);
            timer.setGate (8, 1.4f, 1);
        }
        timer.update ();
    }

    public void initSounds(Sound ignite,
                              Sound uproar,
                              Sound idle,
                              Sound drive,
                              Sound stop,
                              Sound brake) {
        // With audio disabled, the sources stay null; updateSounds returns on the same flag before
        // touching them.
        if (GameSetup.Audio.disabled) {
            return;
        }
        addSound ((int) ignite, out motorIgnite);
        addSound ((int) uproar, out motorUproar);
        addSound ((int) idle, out motorIdling);
        addSound ((int) drive, out motorDriving);
        addSound ((int) stop, out motorStopping);
        addSound ((int) brake, out motorBraking);
    }

    public void setPitches(float scale1, float scale2) {
        pitchScale1 = scale1;
        pitchScale2 = scale2;
    }

    /// <summary>
    /// Each call instantiates a new copy of the shared Sounds.audios entry, so this car's volume
    /// and pitch changes stay on its own source. audiosNew must already be set by init.
    /// </summary>
    private void addSound(int i, out AudioSource src) {
        src = UnityEngine.Object.Instantiate (Sounds.audios [i]);
        src.transform.parent = audiosNew.transform;
    }
}
}
