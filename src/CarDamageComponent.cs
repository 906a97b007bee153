/*
 * Collects impacts of one damage type, turns them into an average loudness and plays one to three
 * layered sounds depending on the contact count. The expected order is clear, then addImpact for
 * each impact, then updateVolume, then playSounds.
 */
using UnityEngine;

namespace TCar
{
// damage component holds parameters of pressure on impact surface

public class DamageComponent
{
    public DamageType 	dt;
	public int			count;
	public float 		value1;
	public float 		value2;
	public float 		volume;

	// --- constructor ---

	public DamageComponent(DamageType dt)
	{
		this.dt = dt;
	}

	// --- component ---

	public void 		clear()
	{
		count = 0;
		value1 = 0.0f;
		value2 = 0.0f;
		volume = 0.0f;
	}

	public void			addImpact(float v1, float v2)
	{
		count++;
		value1 += Mathf.Abs(v1);
		value2 += Mathf.Abs(v2);
	}

	public void			updateVolume()
	{
		if(count > 0)
		{
			if(dt == DamageType.Gear)
			{
				// Gear volume uses only the first component. For example, two impacts whose v1
				// values sum to 1.2 give 1.2*0.5/2 = 0.3.
				volume = value1*0.5f/count;
			}

			if(dt == DamageType.Body)
			{
				// Body volume averages both components. Sums of 1.0 and 0.6 over two impacts give
				// 1.6*0.5/2 = 0.4.
				volume = (value1+value2)*0.5f/count;
			} 
		}
	}

	public void			playSounds()
	{
		float v = Mathf.Clamp01(volume);

		if(v > 0.0f)
		{

			if(dt == DamageType.Gear)
			{
				if(count >= 1) Sounds.play(Sound.BfxPunch06, v*1.0f);
				if(count >= 2) Sounds.play(Sound.BfxPunch07, v*1.0f);
			}

			if(dt == DamageType.Body)
			{
				// Layers stack with the count, so three or more body impacts play all three
				// sounds, at 0.6, 0.8 and 1.0 of the clamped volume.
				if(count >= 1) Sounds.play(Sound.BfxNoisyCrash04, v*0.6f);
				if(count >= 2) Sounds.play(Sound.BfxNoisyCrashDn02, v*0.8f);
				if(count >= 3) Sounds.play(Sound.BfxNoisyExp02, v*1.0f);
			}
		}
	}
};

}
