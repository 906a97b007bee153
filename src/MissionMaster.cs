using System.Collections.Generic;

using UnityEngine;


namespace TCar
{
	public class MissionMaster
	{
		public static List<MissionControl> missions;
		public static MissionControl missionNone = null;

		public MissionMaster()
		{
		}

		public static void init()
		{
			missions = new List<MissionControl>();
			inloadMissions();
			missionNone = missionControl(MissionType.None);
		}

		public static MissionControl missionControl(MissionType t)
		{
			int                i = (int) t;
			MissionControl icon = missions[i];
			return icon;
		}
////-------------------------------------------
// Load

		private static void inloadMissions()
		{
			int i = 0;
			Transform root = ObjectLoader.findTransform(GamePath.GameCon + "Missions");
			foreach(Transform tr in root)
			{	MissionControl icon = tr.GetComponent<MissionControl>();
				if(icon != null)
				{	icon.init(i++);
					missions.Add(icon);
				}
			}
		}
	}
}
