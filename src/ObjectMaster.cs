/*
 * Static front for aiming at objects in the world. It owns the object spool and the selector and
 * forwards aim requests to the selector, marking each one in reaimed. It drives lock on and off
 * through GuiAiming. init reads GuiAiming.o once, so it must run after that instance exists.
 */
#undef DELOG

using UnityEngine;


using TCar.Save;


namespace TCar
{
	public class ObjectMaster
	{
		/// <summary>
		/// Set by both selectAim methods and reset to false by init.
		/// </summary>
		public static bool reaimed = false;// aim changed

		public static ObjectSpool    spool    = new ObjectSpool();
		public static ObjectSelector selector = new ObjectSelector();

		private static GuiAiming gaim;

		public ObjectMaster()
		{
		}

		public static void init()
		{
			gaim    = GuiAiming.o;
			reaimed = false;
			spool.init();
			selector.init();
		}
//-----------------------------------------------
// Aiming one of several objects in the world, derived from various info sources

		public static void updateCurNames(int iCarAim, string name)
		{
			// 1 updates the car name with a popup, 2 updates the aim name, and any other value
			// only redraws the names.
			if(iCarAim == 1)
			{	GuiText.pop(GuiText.Pos.Head, 1f, "Selected Car: "+name);
				selector.curCarName = name;
			}
			if(iCarAim == 2)
			{	selector.curAimName = name;
			}
			selector.showCurNames();
		}

		public static void selectAimGi(GismoInfo gi)
		{
			reaimed = true;
			selector.selectAim(gi.oi, true);
		}

		public static void selectAimOi(ObjectInfo oi)
		{
			reaimed = true;
			selector.selectAim(oi, true);
		}

		public static void lockOn(int mode)
		{
			// Aiming at another object locks onto it. With the own car selected, mode 1 only plays
			// the gong, mode 2 also releases the lock, and other modes do nothing.
			if(!selector.isMyCar)
			{	gaim.lockOnAim();
			}
			else
			{	if(mode == 1)
				{	Sounds.play(Sound.BfxGongAShort01, 1f);
				}
				if(mode == 2)
				{	Sounds.play(Sound.BfxGongAShort01, 1f);
					gaim.lockOff();
				}
			}
		}

		public static void lockOff()
		{
			gaim.lockOff();
		}
		//----------------------------------------------------------------------------
		// Public interface for certain objects, like cars, houses etc

		public static ObjectInfo getMyAimInfo()
		{
			return selector.oi;
		}
		//=====================================================================================


	}// class ObjectMaster
}// namespace
