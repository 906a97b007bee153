/*
 * Small data components attached to scene objects: a button's id, name and type; a gismo's id and
 * linked object info; an object's descriptive and selection data; and a shell that can copy
 * another object's pose.
 */
using UnityEngine;

namespace TCar
{
public class ButtonInfo : MonoBehaviour 
	{
	public int         id;
	public string      nam;
	public ButtonType  type     = new ButtonType(); 
	}


public class GismoInfo : MonoBehaviour 
	{
	public int         id;
	public ObjectInfo  oi;
	public GismoType   gtype    = new GismoType(); 
	}


public class ObjectInfo : MonoBehaviour
	{
	public int         	index;
	public string      	label;
	public GameObject  	gob;
	public ObjectControl ocon;
	public ObjectClass 	oclass = new ObjectClass();
	public ObjectType  	otype  = new ObjectType(); 
	public ShellType   	shtype = new ShellType();
	public Color 		ocolor1;
	public Color   		ocolor2;
	public bool			selectable;
	public float		radius;
	public Vector3		heights;


	private void Awake()
		{
		// Caches its own object as soon as the component wakes, before init is called.
		gob = gameObject; 
		}

	public void init( int index )
		{
		this.index = index; 
		}
	}



public class ShellInfo : MonoBehaviour
	{
	public int   index;
	public GameObject gob;
	public ShellType type = new ShellType();
	public GameObject target;
	public bool  dynamic;
	

	//------------------------
	public void init( int index )
		{
		this.index = index;
		gob = gameObject;
		}

	public void setTarget( GameObject gob )
		{
		target = gob;
		}

	public void alignTarget( )
		{
		// Needs init and setTarget to have run first; copies the world position and rotation, not
		// the scale.
		gob.transform.position = target.transform.position;
		gob.transform.rotation = target.transform.rotation;
		}
	}


}
