/*
 * Emits exhaust smoke from the car's Exhaust/Outlet object while both the smoke device and the
 * engine are on. updateSmokes is meant to be called every frame: it spaces the puffs by an
 * interval that shrinks as speed and throttle rise, and each puff is either a rare pale cloud or a
 * grey or dark ball, depending on speed and pedal.
 */
using System;
using UnityEngine;

namespace TCar
{
[Serializable]
public class CarExhaust
{
    public float  time;
    public GameObject outlet;
    private CarControl cc;

    public void init(CarControl ccon)
    {
        cc  = ccon;
        outlet = cc.transform.Find("Complex/Exhaust/Outlet").gameObject;

        time = Timing.ctime;
    }

    public void updateSmokes()
    {
        if (cc.devs.smoke.isOn & cc.devs.engine.isOn)
        {
            // Speed as a fraction of the forward limit; revs maps that into the range 0.1 to 1.0.
            float speedLevel = Mathf.Abs(cc.motion.fore.speed) / cc.motion.fore.limit.y;
            float revs  = speedLevel*0.9f + (1-0.9f);     // engine revs
            float boost = cc.devs.engine.pedal;
            // The wait between puffs is dif × 0.1 seconds. Standing with no pedal gives revs 0.1
            // and dif 4, so 0.4 s between puffs; full speed with full pedal gives dif 1/3.5, about
            // 0.029 s.
            float dif   = 1.0f/(revs*2.5f + boost*1.0f);
            if (Timing.ctime > time + dif * (0.1f))
            {
                time  = Timing.ctime;
                startSmoke(speedLevel, revs, boost);
            }
        }
    }

    void startSmoke(float speedLevel, float revs, float boost)
    {
        // Puff size grows only with pedal, from 0.5 to 0.7; the revs term is multiplied by zero.
        float s = 0.5f + boost*0.2f + revs*0.0f;
        // At mid speeds, between 5% and 95% of the limit, one puff in ten becomes a small tinted
        // cloud.
        if (speedLevel > 0.05f & speedLevel < 0.95f & UnityEngine.Random.value < 0.1f)
        {
            Smokes.startSmoke(SmokeType.Cloud, outlet, s*0.25f, 
                        0.080f, 0.18f, 20, randCloudColor());
        }
        else
        {
            Color col;
            // Below full pedal the smoke is light grey and half transparent. At full pedal it is
            // dark with alpha 0.92 ± 0.8.
            if (boost < 1.0f)
            {
                col = new Color(rand(0.2f, 0.1f), 
                                rand(0.2f, 0.1f), 
                                rand(0.3f, 0.1f),
                                rand(0.6f, 0.1f));
            }
            else
            {
                col = new Color(rand(0.1f, 0.05f), 
                                rand(0.1f, 0.05f), 
                                rand(0.1f, 0.05f),
                                rand(0.92f, 0.8f));
            }
            Smokes.startSmoke(SmokeType.Ball, outlet, s, 0.20f, 0.60f, 20, col);
        }
    }

    float rand(float value, float range)
    {
        return value + UnityEngine.Random.Range(-range, range);
    }

    Color randCloudColor()
    {
        float  a = 0.8f;
        // The integer overload excludes the upper bound, so n is 1 to 4 and one of the four tints
        // is always chosen.
        int    n = UnityEngine.Random.Range(1, 5);
        Color col = Color.white;
        if (n == 1) { col = new Color(0.84f, 0.94f, 1.00f, a); }
        if (n == 2) { col = new Color(0.89f, 0.84f, 1.00f, a); }
        if (n == 3) { col = new Color(0.84f, 1.00f, 0.84f, a); }
        if (n == 4) { col = new Color(1.00f, 0.92f, 0.84f, a); }

        return col;
    }
}
}
