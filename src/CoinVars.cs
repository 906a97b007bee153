/*
 * Holds the per-coin values that CoinControl reads and changes each frame: the blink counter, the
 * contact and range flags, rotation speed, the charge and its cap, the extra gravity, and the fade
 * timer and phase.
 */
using UnityEngine;
using TCar.Save;


namespace TCar
{
	public class CoinVars
	{
		public int   frame;
		public bool  touched;
		public bool  charged;
		public bool  survives;
		public float aspeed;
		public float charge;
		public float capacity;
		public float gravity;
		public float time;
		public float x;


		public CoinVars()
		{
		}

		/*	initialize from SaveGame resources
		*/
		public void import(SaveCoinVars o)
		{
			// gravity, time and x are not copied here; CoinControl.import sets them through
			// setState.
			frame    = o.frame;
			touched  = o.touched;
			charged  = o.charged;
			survives = o.survives;
			aspeed   = o.aspeed;
			charge   = o.charge;
			capacity = o.capacity;
		}

		// charges while in range, discharges otherwise
		public void discharge(float dt)
		{
			// For example, with capacity 2 and charge 1.9, a charged step of dt 0.2 clamps to 2;
			// an uncharged step from 0.1 clamps to 0.
			float next = charged ? charge + dt : charge - dt;
			charge = Mathf.Clamp(next, 0f, capacity);
		}
	}// class CoinVars
}// namespace
