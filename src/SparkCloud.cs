/*
 * Pools SparkItems built from the children of a GameObject and reuses them as a ring. Spawning
 * overwrites the slots in turn, wrapping around to the oldest. The static lives counter holds how
 * many sparks updated on the last pass, and updateFrame skips all work once it reaches 0.
 */
using System;
using UnityEngine;


namespace TCar
{
	[Serializable]
	public class SparkCloud
	{
		public int index = 0;// free index for next new one
		public float radius;
		public SparkItem[] sparks;

		public static int lives = 0;// Count Sparks alife


		public SparkCloud()
		{
		}

		public void init(GameObject sparksGo)
		{
			index = 0;
			lives = 0;
			Transform root = sparksGo.transform;
			sparks = new SparkItem[root.childCount];
			for(int i = 0; i < root.childCount; i++)
			{	sparks[i] = new SparkItem(i, root.GetChild(i).gameObject);
			}
		}

		public void spawnSparks(Vector3 wpos, int count)
		{
			if(SparkMaster.sm.sparking)
			{	while(count-- > 0)
				{	sparks[index].spawn(wpos);
					// For example, with 10 sparks, index 8 and count 8, slots 8, 9 and 0–5 are
					// used and index ends at 6.
					index = (index+1) % sparks.Length;
				}
			}
		}

		public void updateFrame()
		{
			if(lives > 0)
			{	lives = 0;// counted anew in SparkItem.update()
				for(int i = 0; i < sparks.Length; i++)
				{	sparks[i].update(Timing.dtime);
				}
			}
		}
	}// class SparkCloud
}// namespace
