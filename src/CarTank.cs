/*
 * Models a car's fuel tank and the pump gauge animation shown while filling. Each frame,
 * updateFrame burns fuel from speed, pedal and engine state. While the car is taken it also runs a
 * Consuming/Filling state machine: a set filling flag adds one twelfth of a tank and holds the
 * Filling state until the state machine times out. Pump is a damped-free spring whose position
 * drives the gauge's scale and whose colour follows the fuel level.
 */
using System;
using UnityEngine;

namespace TCar
{
[Serializable]
public class CarTank
{
    public enum State
    {
        None      = 0,
        Consuming = 1, 
        Filling   = 2
    };

    [Serializable]
    public class Pump
    {
        public Vector3    gscale; 
        public Color      gcolor;
        public Color      bcolor;
        public Color      ncolor;
        public float      pos;
        public float      vel;
        public ColorGrade grade;

        public void init()
        {
            pos  = 0.0f;
            vel  = 0.0f;
            grade = new ColorGrade();
            // Four grade colours run from orange-red through yellow to white, and the last two are
            // both white.
            grade.add(new Color(1.00f, 0.25f, 0.0f, 1.0f));
            grade.add(new Color(1.00f, 1.00f, 0.3f, 1.0f));
            grade.add(new Color(1.00f, 1.00f, 1.0f, 1.0f));
            grade.add(new Color(1.00f, 1.00f, 1.0f, 1.0f));
        }
    }

    [Serializable]
    public class Fuel
    {
        public float level;
        public float capacity;        // lires
        public float consumption;     // lires at 100% engine
        public int   action;
        public bool  full;
        public float fullAt;

        public void init(float now, float capacity, float consumption)
        {
            // level is a fraction of the tank: 30 of 60 gives 0.5.
            level       = now / capacity;
            this.capacity    = capacity;
            this.consumption = consumption;
            this.action      = 0;
            this.full        = false;
            // Levels from 0.995 up count as full, so a last tiny top-up does not keep the pump
            // running.
            fullAt      = 0.995f;
        }
    }

    public StateMaker<State> sm = new StateMaker<State>();
    private CarControl cc;
    public Fuel        fuel     = new Fuel();
    public Pump        pump     = new Pump();
    public bool        connected;
    public bool        filling;

    // ---------------------------------------
    public void init(CarControl ccon, float fnow, float fcapacity, 
        float fconsumption)
    {
        cc = ccon;

        fuel.init(fnow, fcapacity, fconsumption);
        pump.init();

        connected  = false;
        filling    = false;

        sm.setState(State.Consuming);
    }

    public void import(Save.SaveTank o)
    {
        sm.state    = o.state;
        sm.stateC   = o.stateC;

        connected   = o.connected;
        filling     = o.filling;

        fuel.capacity    = o.fuel.capacity;
        fuel.consumption = o.fuel.consumption;
        fuel.level       = o.fuel.level;

        pump.pos         = o.pump.pos;
        pump.vel         = o.pump.vel;
    }

    public void updateFrame()
    {
        if (!cc.taken)
        {
            fuelConsumeEvent();
        }
        else
        {
            sm.updateValues();
            pumpAnimate();
            // filling acts as a one-shot request: fillUpEvent clears it, and a refill step happens
            // only after Filling times out and the state is back to Consuming with a fresh
            // request.
            if (sm.stateC == State.Consuming)
            {
                fuelConsumeEvent();
                if (filling)
                {
                    fillUpEvent();  
                    sm.setState(State.Filling, 0.4f);
                }
            }
            if (sm.stateC == State.Filling && sm.timeout)
            {
                sm.setState(State.Consuming);
            }
        }
    }

    public void setLevel(float l)
    {
        fuel.level  = l;
        // action becomes 1 for a positive level and -1 for zero or below.
        fuel.action = (l > 0 ? 1 : -1);
    }

    private void fillUpEvent()
    {
        filling = false;

        fuel.action = 1;
        if (fuel.level < fuel.fullAt)
        {
            fuel.full = false;

            float fillSpeed = 1.0f/12.0f;
            // Pushes the gauge to at least 0.5 and gives it an outward speed of (2 − pos) × 2,
            // clamped; from rest, pos 0.5 gives vel 3, and pumpAnimate's spring pulls it back.
            pump.pos = Mathf.Clamp(pump.pos, 0.5f, 10.0f);  // squish
            pump.vel = Mathf.Clamp(2.0f-pump.pos, 0.0f, 2.0f) * 2.0f;
            fuel.level = Mathf.MoveTowards(fuel.level, 1.0f, fillSpeed);

            Sounds.play(Sound.FuelFillUp10);
        }
        else if (!fuel.full)
        {
            fuel.full = true;
            Sounds.play(Sound.FuelFillUp11);
            GuiText.pop(GuiText.Text.CarFull);
        }
    }

    private void pumpAnimate()
    {
        float dt    = Timing.dtime;
        // Spring force toward zero with stiffness 35. Position is stepped with the old velocity
        // before the velocity is updated, and the gauge is stopped dead at zero instead of
        // bouncing.
        float F     = (-pump.pos*35.0f);
        float scale = 1.0f + pump.pos*0.75f;

        pump.pos += pump.vel * dt;
        pump.vel += F * dt;
        if (pump.pos < 0.0f)
        {
            pump.pos = 0.0f;
            pump.vel = 0.0f;
        }
        pump.gscale = new Vector3(1.1f*scale, 0.8f*scale, 1.0f);
        pump.gcolor = Color.Lerp(pump.grade.cols[3], pump.grade.cols[2], 
                            (scale - 1.0f)*2.0f);
        pump.bcolor = pump.grade.color(fuel.level);
        pump.ncolor = pump.bcolor;
    }

    private void fuelConsumeEvent()
    {
        // Burn rate is consumption × 0.25 × (idle + revs) in tank fractions per second, where idle
        // is 0.1 with the engine on and revs mixes speed and pedal equally. Example: consumption
        // 0.02, engine on, standing still, no pedal gives 0.0005 per second.
        float dt      = Timing.dtime * 0.25f;
        float speedLevel = Mathf.Abs(cc.motion.fore.speed) / cc.motion.fore.limit.y;
        float boost   = cc.devs.engine.pedal;
        float turnOn  = cc.devs.engine.isOn ? 0.1f : 0;
        float revs    = speedLevel*0.5f + boost*0.5f;   // engine revs
        float fuelDec = fuel.consumption * dt * (turnOn + revs);
        float level   = Mathf.MoveTowards(fuel.level, 0.0f, fuelDec);

        // action turns to -1 only on the frame the level first hits zero; otherwise it keeps its
        // previous value.
        fuel.action = (level <= 0.0f & fuel.level > 0.0f) ? -1 : fuel.action;
        fuel.level  = level;
    }
}
}
