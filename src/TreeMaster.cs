/*
 * Loads TreeControl children of GameCon+"Trees" into a static list indexed by BloomType and copies
 * it into treeCons on the root's TreeMaster.
 */
using System.Collections.Generic;

using UnityEngine;


namespace TCar
{
	public class TreeMaster : MonoBehaviour
	{
		public TreeControl[] treeCons; // currently active Trees

		public static List<TreeControl> trees; // all Trees
//--------------------------------------------------
// Init

		public static void init()
		{
			Transform root = ObjectLoader.findTransform(GamePath.GameCon + "Trees");
			loadList(root);
		}

		public static TreeControl getTree(BloomType tt)
		{
			return trees[(int) tt];
		}

		private static void loadList(Transform root)
		{
			trees = new List<TreeControl>();
			// i advances only for children with a TreeControl, so each tree's number equals its
			// list position.
			int i = 0;
			foreach (Transform tr in root)
			{	TreeControl tcon = tr.GetComponent<TreeControl>();
				if(tcon != null)
				{	tcon.init(i);
					trees.Add(tcon);
					i++;
				}
			}
			// The root object must itself carry a TreeMaster component.
			root.gameObject.GetComponent<TreeMaster>().treeCons = trees.ToArray();
		}
	}// class TreeMaster
}// namespace
