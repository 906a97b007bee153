using UnityEngine;

namespace TCar
{
// class of Mission object
public class MissionControl : ObjectControl
{
	public string			caption;
	public MissionType 		type;
	public string[]			abouts;
	public Sprite			sprite;

	// reference
	public PersonControl	owner;

	// scope of data for mission
	public MissionTimes		times;
	public MissionValues	values;
	public ItemControl[]	items;
	public HomeControl[]	homes;

	/// <summary>
	/// Only the inherited index is set; times, values, items and homes are left untouched.
	/// </summary>
	public void init(int index)
	{
		// init internals
		this.index = index;
	}
}
}
