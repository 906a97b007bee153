/*
 * Static registry of the scene's home controllers plus the text shown on the protection and
 * maintenance panels. init collects each HomeControl child under GameCon+"Homes" in hierarchy
 * order, numbering them from 0. It then fills four HomesLevel entries with their text lines.
 * import hands each registered home the saved record at the same position. getAimHome asks
 * ObjectMaster for the current aim and returns it only when it is a house.
 */
#undef DELOG

using System.Collections.Generic;

using UnityEngine;

using TCar.Save;


namespace TCar
{
	public class HomeMaster
	{
		public static HomesPage protect = new HomesPage();
		public static HomesPage maintain = new HomesPage();

		/// <summary>
		/// Four levels, 0–3; the entries stay null until init fills them.
		/// </summary>
		public static HomesLevel[] level = new HomesLevel[4];

		/// <summary>
		/// init adds to this list without clearing it.
		/// </summary>
		public static List<HomeControl> hcons = new List<HomeControl>();

		public HomeMaster()
		{
		}

		public static void init()
		{
			inloadHomeControllers();
			inloadHomePanelStrings();
		}

		public static void import(SaveHomes o)
		{
			// Saved homes are matched by position, so o.homes must follow the same hierarchy order
			// and hold at least hcons.Count entries.
			for(int i = 0; i < hcons.Count; i++)
			{	hcons[i].import(o.homes[i]);
			}
		}
//--------------------------------------------

		public static HomeControl getHome(int i)
		{
			return hcons[i];
		}

		public static HomesLevel getLevel(int i)
		{
			return level[i];
		}

		public static HomeControl getAimHome()
		{
			ObjectInfo        oi = ObjectMaster.getMyAimInfo();
			// Any aim whose class is not Houses yields null.
			return (oi.oclass == ObjectClass.Houses) ? (HomeControl) oi.ocon : null;
		}
		//-------------------------------------------------------
		// Load Homes

		private static void inloadHomeControllers()
		{
			// i advances only for children that carry a HomeControl, so each home's number equals
			// its position in hcons.
			int i = 0;
			Transform root = ObjectLoader.findTransform(GamePath.GameCon + "Homes");
			if(root == null)
			{	Debug.LogError("initHomeControllers() Root-GO not found");
				return;
			}
			foreach(Transform tr in root)
			{	HomeControl hcon = tr.GetComponent<HomeControl>();
				if(hcon != null)
				{	hcon.init(i++);
					hcons.Add(hcon);
				}
			}
		}

		private static void inloadHomePanelStrings()
		{
			protect.titleText = "Home Protection";
			maintain.titleText = "Home Maintenance";

			level[0] = new HomesLevel();
			level[1] = new HomesLevel();
			level[2] = new HomesLevel();
			level[3] = new HomesLevel();

			// The get lines are phrased as what a level will provide, the got lines as what the
			// home already has.
			level[0].protect.get.Add( "This Home will be" );
			level[0].protect.get.Add( "covered by the community" );

			level[0].protect.got.Add( "This Home is completely" );
			level[0].protect.got.Add( "covered by the community" );


			level[1].protect.get.Add( "Gives the Home a basic" );
			level[1].protect.get.Add( "amount of shelter" );

			level[1].protect.got.Add( "The Home is under basic shelter," );
			level[1].protect.got.Add( "which ensures elementary safety." );


			level[2].protect.get.Add( "This level provides a high" );
			level[2].protect.get.Add( "amount of protection" );

			level[2].protect.got.Add( "This Home is secured" );
			level[2].protect.got.Add( "by a high degree of protection" );


			level[3].protect.get.Add( "Assures full protection" );
			level[3].protect.get.Add( "and the maximum amount of shelter." );

			level[3].protect.got.Add( "This home is under full protection," );
			level[3].protect.got.Add( "which makes it a very safe place to live." );


			// Maintenance entries hold two to four lines each, unlike the two-line protection
			// entries, so readers of these lists must not assume a fixed count.
			level[0].maintain.get.Add( "This is barely enough to live in." );
			level[0].maintain.get.Add( "It won't rain through the roof," );
			level[0].maintain.get.Add( "though there is much to desire." );

			level[0].maintain.got.Add( "This is just good enough to live in." );
			level[0].maintain.got.Add( "It doesn't rain through the roof," );
			level[0].maintain.got.Add( "though there's much to be desired else." );


			level[1].maintain.get.Add( "The House will be in decent condition." );
			level[1].maintain.get.Add( "Only some minor repairs might occur." );

			level[1].maintain.got.Add( "The House is in Ok condition," );
			level[1].maintain.got.Add( "just the usual repairs here and there." );
			level[1].maintain.got.Add( "Overall, this is a fairly good place to live." );


			level[2].maintain.get.Add( "This Home will be very cozy, livalbe," );
			level[2].maintain.get.Add( "and impressive inside and out." );
			level[2].maintain.get.Add( "Many people will be attracted to move here." );

			level[2].maintain.got.Add( "This Home makes a great impression" );
			level[2].maintain.got.Add( "inside and out. It is very cozy," );
			level[2].maintain.got.Add( "so everyone likes to live here." );


			level[3].maintain.get.Add( "Push this House to top condition," );
			level[3].maintain.get.Add( "so this little jewel will be an outstanding" );
			level[3].maintain.get.Add( "and very desireable place to live." );

			level[3].maintain.got.Add( "The excellent condition of this marvel" );
			level[3].maintain.got.Add( "makes it an outstanding and very exclusive" );
			level[3].maintain.got.Add( "place to live. This easily surpasses" );
			level[3].maintain.got.Add( "most people's wishes and dreams." );
		}

	}// class HomeMaster
}// namespace
