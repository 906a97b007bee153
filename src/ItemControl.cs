/*
 * Item data object: caption, type, weights, descriptions and sprite, with owner and location
 * references. init stores only the index.
 */
using UnityEngine;

namespace TCar
{
// class of Item object
public class ItemControl : ObjectControl
{
	public string			caption;
	public ItemType	 		type;
	public float			weightOz;
	public float			weight;
	public string[]			abouts;
	public Sprite			sprite;

	// reference
	public PersonControl	owner;
	public ObjectControl	location;
	
	public void init(int index)
	{
		// init internals
		this.index = index;
	}
}
}
