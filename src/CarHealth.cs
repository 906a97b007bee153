/*
 * Tracks two damage meters for a car, gear and body, each kept in a CarHeart. The meter runs from
 * 1 down to 0, remembers its value before the last hit, and can flash after large hits. CarHealth
 * applies damage, latches broken when the combined value first reaches zero, and while the car is
 * taken it advances each heart's flash state once per frame. A heart flashes for twelve sign
 * changes of a sine wave, then passes through Normal back to Sleep.
 */
using System;
using UnityEngine;

namespace TCar
{
[Serializable]
public class CarHealth
{
    public CarHeart  gear = new CarHeart();
    public CarHeart  body = new CarHeart();
    public int       broken;
    private CarControl cc;
 
    // -----------------------------------------
    public void init(CarControl cc)
    {
        this.cc = cc;

        broken = 0;

        gear.init(1);
        body.init(2);

        // Preset 2 sets both hearts back to 1.0, the value init already gave them.
        setValues(2);
    }

    public void import(Save.SaveHealth o)
    {
        broken = o.broken;

        gear.import(o.gear);
        body.import(o.body);
    }


    public void updateFrame()
    {
        if (cc.taken)
        {
            if (gear.state != CarHeart.State.Sleep)
            {
                gear.updateFrame();
            }
            if (body.state != CarHeart.State.Sleep)
            {
                body.updateFrame();
            }
        }
    }

    /// <summary>
    /// Presets 0, 1 and 2 give 0.025, 0.25 and 1.0; any other number sets both hearts to zero.
    /// </summary>
    public void setValues(int preset)
    {
        float value = 0.0f;
        if (preset == 0)
            value = 0.025f;
        if (preset == 1)
            value = 0.25f;
        if (preset == 2)
            value = 1f;

        gear.setValue(value);
        body.setValue(value);
    }

    public void reduceBy(float gearVolume, float bodyVolume)
    {
        gear.reduceBy(gearVolume);
        body.reduceBy(bodyVolume);

        if (cc.taken)
        {
            checkCondition();
        }
    }

    /// <summary>
    /// Sets broken only on the hit that takes the combined value from above zero to zero or below.
    /// Example: gear 0.01 and body 0, hit by 0.05 each, gives a sum of 0 after and 0.01 before, so
    /// broken becomes 1. Only init or import clears it again.
    /// </summary>
    void checkCondition()
    {
        bool broke = gear.value + body.value <= 0.0f && 
                     gear.valueO + body.valueO >  0.0f;

        broken = (broke ? 1 : broken);
    }
}

[Serializable]
public class CarHeart
{
    public enum State
    {
        Sleep  = 0, 
        Normal = 1,
        Flashy = 2
    };

    public int    no;
    public float  value;
    /// <summary>
    /// Value before the last reduceBy; checkCondition compares it with value to detect the breaking
    /// hit.
    /// </summary>
    public float  valueO;
    public float  alpha;
    /// <summary>
    /// fi counts zero crossings of the flash wave, fcount is the crossing limit, fx is the previous
    /// wave sample, ftime is elapsed flash time and fival is the wave period in seconds.
    /// </summary>
    public int    fi;
    public int    fcount;
    public float  fx;
    public float  ftime;
    public float  fival;
    public State  state;

    // -----------------------------------------
    public void init(int no)
    {
        this.no = no;
        setValue(1.0f);

        alpha   = 0.0f;
        animateView(0);
        state   = State.Sleep;
    }

    public void import(Save.SaveHealth.Heart o)
    {
        no      = o.no;
        value   = o.value;
        valueO  = o.valueO;

        fi      = o.fi;
        fcount  = o.fcount;
        fx      = o.fx;
        ftime   = o.ftime;
        fival   = o.fival;

        state   = o.state;        
    }

    public void setValue(float value)
    {
        this.value  = value;
        this.valueO = value;
    }

    /// <summary>
    /// Hits below 0.01 are ignored but still reset valueO to the current value. Hits of 0.02 or
    /// more also start flashing. MoveTowards never takes value below zero, so 0.3 hit by 0.5 gives
    /// 0.
    /// </summary>
    public void reduceBy(float volume)
    {
        valueO  = value;
        if (volume >= 0.01f)
        {
            value = Mathf.MoveTowards(value, 0, volume);

            if (volume >= 0.02f)
                startFlashing();
        }
    }

    public void startFlashing()
    {
        fi      = 0;
        // Twelve crossings at two per 0.2 s period is about 1.2 s of flashing.
        fcount  = 12;
        fx      = 0.0f;
        ftime   = 0.0f;
        fival   = 0.2f;
        state   = State.Flashy;
    }

    public void updateFrame()
    {
        // Normal is checked before Flashy, so a heart that finishes flashing spends one frame in
        // Normal and drops to Sleep on the next call.
        if (state == State.Normal)
        {
            animateView(0);
            state = State.Sleep;
        }

        if (state == State.Flashy)
        {
            animateView(1);
            if (fi >= fcount)
            {
                state = State.Normal;
            }
        }
    }

    void animateView(int flashing)
    {
        if (flashing == 0)
        {
            // none now
        }

        if (flashing == 1)
        {
            // alpha below maps the sine from [-1, 1] to [0, 1]. A sign change against the previous
            // sample fx advances fi, so a full period adds two.
            float a = Mathf.Sin(2 * Mathf.PI * (ftime % fival) / fival);      
            ftime += Timing.dtime; 

            if (a < 0 & fx >= 0)
            {
                fi++;
            }
            if (a >= 0 & fx < 0)
            {
                fi++;
            }

            alpha = a * 0.5f + 0.5f;
            fx = a;
        }
    }
}
}
