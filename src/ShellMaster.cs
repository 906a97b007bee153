/*
 * Loads ShellInfo children from GamePath.Shells into a static list indexed by ShellType and
 * mirrors them into the shellInfos array on the root's ShellMaster. Each frame, while activ is
 * set, dynamic shells with a target are aligned to it. init clears activ, so updateFrame does
 * nothing until other code sets it.
 */
#undef DELOG
using System.Collections.Generic;

using UnityEngine;


namespace TCar
{
	public class ShellMaster : MonoBehaviour
	{
		public ShellInfo[]       shellInfos;   // Currently visible Shells

		public static List<ShellInfo> shells;
		public static bool            activ;  // Are visible (have been)
//----------------------------------------------------------------------------
// Init

		public static void init()
		{
			Transform root = ObjectLoader.findTransform(GamePath.Shells);
			loadList(root);
			activ = false;
		}

		public static ShellInfo getShell(ShellType st)
		{
			return shells[(int) st];
		}

		//----------------------------------------------------------------------------
		// Update
		public static void updateFrame()
		{
			if(activ)
			{	updateTransforms();
			}
		}

////...................................
//// Update

		private static void updateTransforms()
		{
			for(int i = 0; i < shells.Count; i++)
			{	ShellInfo shell = shells[i];
				// Only shells that are dynamic and have a target are realigned.
				if((shell.dynamic) && (shell.target != null))
				{	shell.alignTarget();
				}
			}
		}
//----------------------------------------------------------------------------
// Load

		// Populates the global list shells if called
		private static void loadList(Transform root)
		{
			shells = new List<ShellInfo>();

			foreach(Transform tr in root)
			{	shellAdd(shells.Count, tr.GetComponent<ShellInfo>());
			}
			// The root object must itself carry a ShellMaster component.
			root.gameObject.GetComponent<ShellMaster>().shellInfos = shells.ToArray();
		}

		private static void shellAdd(int i, ShellInfo shell)
		{
			if(shell != null)
			{	shell.init(i);
				shells.Add(shell);
				string sloc = shell.name;
				// The child's name must equal the ShellType name at the same index; a mismatch is
				// logged but the shell is still added.
				string sdef = System.Enum.GetName(typeof(ShellType), i);
				if(sloc != sdef)
				{	Debug.LogError("ShellMaster: Differing Names (shell, shellType): "+sloc+", "+sdef);
				}
			}
		}
		//====================================================================================

	}// class ShellMaster
}// namespace
