/*
 * MonoBehaviour component with an empty body.
 */
using UnityEngine;

namespace TCar
{
	public class GuiPanels: MonoBehaviour
	{
	}
}
