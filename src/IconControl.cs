using UnityEngine;

namespace TCar
{
// class of Icon object
public class IconControl : ObjectControl
{
	public string			caption;
	public IconType	 		type;
	public Sprite			sprite;

	/// <summary>
	/// Only the inherited index is set here; the other fields come from the scene.
	/// </summary>
	public void init(int index)
	{
		// init internals
		this.index = index;
	}
}
}
