/*
 * Plain holder of boolean flags, one for each panel kind and several for combined groups; all
 * start false, and no code here sets them or keeps them consistent.
 */
namespace TCar
{
	/*
	 * PUBLIC
	 */
	public class PanelMask
	{
		public bool isAny;

		public bool isAbout;
		public bool isAboutProtectMaintain;
		public bool isProtect;
		public bool isProtectMaintain;
		public bool isMaintain;

		public bool isStats;
		public bool isStatsInventory;
		public bool isStatsInventoryMissions;
		public bool isInventory;
		public bool isInventoryMissions;
		public bool isMissions;

		public bool isInfo;
	}
}
