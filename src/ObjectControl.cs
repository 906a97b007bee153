using UnityEngine;

namespace TCar
{
// general purpose class for all objects in game
public class ObjectControl : MonoBehaviour
{
	/// <summary>
	/// Assigned by each subclass's init(int) call.
	/// </summary>
	public int	 		index; 
}
}
