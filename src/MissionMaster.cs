/*
 * Static table of MissionControl objects taken from the children of GameCon+"Missions", looked up
 * by MissionType.
 */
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
			// missionNone takes the entry at MissionType.None's index, so loading must come first
			// and the child order must match the enum.
			missionNone = missionControl(MissionType.None);
		}

		public static MissionControl missionControl(MissionType t)
		{
			return missions[(int) t];
		}
////-------------------------------------------
// Load

		private static void inloadMissions()
		{
			int i = 0;
			Transform root = ObjectLoader.findTransform(GamePath.GameCon + "Missions");
			foreach(Transform tr in root)
			{	MissionControl mission = tr.GetComponent<MissionControl>();
				if(mission != null)
				{	mission.init(i++);
					missions.Add(mission);
				}
			}
		}
	}
}
