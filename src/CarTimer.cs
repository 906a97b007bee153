/*
 * A scalar timer advanced at a set speed, with nine gates that report when the value crosses a
 * position in a chosen direction. move adds speed × frame time and then re-evaluates every gate.
 */
using System;
using UnityEngine;

namespace TCar
{
    [Serializable]
    public class CarTimer
    {
        public float          value;
        public float          speed;
        public CarTimerGate[] gate;

        public CarTimer()
        {
            // Default gates have dir 0, so they never report hit or inside until setGate gives
            // them a direction.
            gate = new CarTimerGate[9];
        }

        public void setGate(int i, float pos, int dir)
        {
            if (i >= 0 & i < 9)
            {
                // The array element is changed in place, as it must be for a struct stored in an
                // array.
                gate[i].set(pos, dir);
            }
        }

        public void move()
        {
            value += speed * Timing.dtime;
            update();
        }

        public void update()
        {
            for (int i = 0; i < 9; i++)
            {
                gate[i].update(value);
            }
        }
    }

    public struct CarTimerGate
    {
        public float pos;
        public float posL;
        public int   dir;
        public bool  inside;
        public bool  hit;

        public void set(float position, int direction)
        {
            pos    = position;
            posL   = position;
            dir    = direction;
            inside = false;
            hit    = false;
            update(position);
        }

        /// <summary>
        /// hit is true only on the update that crosses pos in the gate's direction. For pos 5 and
        /// dir 1, going 4.9 → 5.1 gives hit and inside, and the next step to 5.3 keeps inside but
        /// clears hit. set starts with posL equal to pos, so hit starts false.
        /// </summary>
        public void update(float position)
        {
            hit      = false;
            inside   = false;

            if (dir > 0)
            {
                hit    |= posL <  pos & position >= pos;
                inside |= position >= pos;
            }
            if (dir < 0)
            {
                hit    |= posL >  pos & position <= pos;
                inside |= position <= pos;
            }

            posL = position;
        }
    }
}
