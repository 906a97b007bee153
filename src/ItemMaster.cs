/*
 * Static table of ItemControl objects taken from the children of GameCon+"Items", looked up by
 * ItemType.
 */
using UnityEngine;
using System.Collections.Generic;


namespace TCar
{
	public class ItemMaster
	{
		public static List<ItemControl> items;
		public static ItemControl itemNone = null;

		public ItemMaster()
		{
		}

		public static void init()
		{
			items = new List<ItemControl>();
			inloadItems();
			// itemNone is whichever item sits at the index of ItemType.None, so it is set only
			// after loading fills the list.
			itemNone = itemControl(ItemType.None);
		}

		public static ItemControl itemControl(ItemType t)
		{
			return items[(int) t];
		}
//..............................................................
// Load

		private static void inloadItems()
		{
			int i = 0;
			Transform root = ObjectLoader.findTransform(GamePath.GameCon + "Items");
			foreach(Transform tr in root)
			{	ItemControl item = tr.GetComponent<ItemControl>();
				if(item != null)
				{	item.init(i++);
					items.Add(item);
				}
			}
		}
	}
}
