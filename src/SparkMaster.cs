/*
 * Scene singleton: Awake stores the instance in sm, init builds the spark cloud from this object's
 * children, and the static calls forward to that cloud.
 */
using UnityEngine;


namespace TCar
{
	public class SparkMaster : MonoBehaviour
	{
		public Camera   mainCamera;
		public SparkCloud cloud;

		public bool sparking;   // sparking Enabled
		public bool switchable; // Can be deactivated

		public static SparkMaster sm;


		public SparkMaster()
		{
		}

		private void Awake()
		{
			sm = this;
		}

		public void init()
		{
			cloud.init(gameObject);
		}
//-------------------------------------------

		public static void updateFrame()
		{
			sm.cloud.updateFrame();
		}

		public static void spawnSparks(Vector3 wpos)
		{
			// Each spawn uses eight sparks.
			sm.cloud.spawnSparks(wpos, 8);
		}

		public static void setSparking(bool sparking)
		{
			// The sparking setting changes only when switchable is set.
			if(sm.switchable)
			{	sm.sparking = sparking;
			}
		}

	}// class SparkMaster
}// namespace
