/*
 * Static table of IconControl objects taken from the children of GameCon+"Icons", looked up by
 * IconType.
 */
using UnityEngine;
using System.Collections.Generic;


namespace TCar
{
	public class IconMaster
	{
		public static List<IconControl> icons;

		public IconMaster()
		{
		}

		public static void init()
		{
			icons = new List<IconControl>();
			inloadSprites();
		}

		public static IconControl getIcon(IconType t)
		{
			// The enum value is used directly as the list index, so the children must be ordered
			// to match IconType. Only children with an IconControl take a slot.
			return icons[(int) t];
		}

		public static Sprite getSpriteOf(IconType t)
		{
			return icons[(int) t].sprite;
		}
//..............................................................
// Load

		private static void inloadSprites()
		{
			int i = 0;
			Transform root = ObjectLoader.findTransform(GamePath.GameCon + "Icons");
			foreach(Transform tr in root)
			{	IconControl icon = tr.GetComponent<IconControl>();
				if(icon != null)
				{	icon.init(i++);
					icons.Add(icon);
				}
			}
		}
	}
}
