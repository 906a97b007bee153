/*
 * Tree control whose init stores the given index in the inherited field.
 */
using UnityEngine;

namespace TCar {
public class TreeControl : ObjectControl
{
	public ObjectInfo oi;

	public TreeControl ()
	{
	}

	public void init (int index)
	{
		this.index = index;
	}
}

} // namespace TCar
