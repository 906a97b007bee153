/*
 * Holds the bus's passenger seats, door animation and status flags. BusGuys keeps a fixed number
 * of seat models and shows as many as there are passengers. BusDoors runs a four-state door cycle
 * driven by an angle timer and turns that angle into the swing of two door pivots. BusFlags is the
 * snapshot other objects read. BusDoors.init must run before reset, updateState or animate, and
 * loadComponents must run before transferGuy.
 */
using UnityEngine;

namespace TCar
{
[System.Serializable]
public class BusGuy
	{
	public 	GameObject 			gob;
	public 	MeshRenderer 		render;
	public 	GuyControl 			gc;
	}


[System.Serializable]
public class BusGuys
	{
	public int               capacity = 10; 
	public int               count;
	private int              count0 = -1; 
	private float 			 timestamp;
	public BusGuy[]          guys;

	//--------------------------
	public bool leaveTicker()
		{
		// True once more than half a second has passed since the last boarding or leaving, which
		// spaces out passengers when several get off at one stop.
		return Timing.ctime > ( timestamp + 0.5f );
		}


	/// <summary>
	/// A non-null guy takes the next free seat, and null empties the last occupied seat. On a full
	/// or empty bus the count stays the same, but the timestamp is still reset.
	/// </summary>
	public void transferGuy( GuyControl gc )
		{
		if( gc != null && count < capacity )
			{
			guys[ count ].gc = gc;
			count++;
			Sounds.play( Sound.BusGuyEnters10 );
			}

		if( gc == null && count > 0 )
			{
			guys[ count - 1 ].gc = gc;
			count--;
			Sounds.play( Sound.BusGuyLeaves10 );
			}

		timestamp = Timing.ctime;
		updateComponents();
		}


	public void loadComponents( string ppath )
		{
		// Child objects fill the seat slots in hierarchy order.
		guys = new BusGuy[ capacity ];

		GameObject gob = GameObject.Find( ppath );
		for( int n = 0; n < gob.transform.childCount; n++ )
			{
			guys[ n ]      	   = new BusGuy();
			guys[ n ].gob      = gob.transform.GetChild( n ).gameObject;
			guys[ n ].render   = guys[ n ].gob.GetComponent<MeshRenderer>(); 
			}

		updateComponents();
		}
 
	public void updateComponents()
		{
		// count0 starts at -1, so the first call always sets every renderer; later calls touch
		// renderers only when the count has changed. Example: a count of 3 shows seats 0 to 2 and
		// hides the rest.
		if( count != count0 )
			{
			count0 = count;
			for( int n = 0; n < capacity; n++ )
				guys[ n ].render.enabled = ( n < count );
			}
		}
	}


[System.Serializable]
public class BusDoors
	{
	public int piv1 = 0;
	public int piv2 = 1;

	public BusDoorNode[] node;

	public BusDoorsState state = new BusDoorsState();
	private bool stateChange = new bool();


	public CarTimer angle = new CarTimer();

	//--------------------------
	public void init( GameObject gob )
		{
		node = new BusDoorNode[ 2 ];
		node[ piv1 ].reset( gob.transform.Find( "Complex/Doors/Piv1" ).gameObject );
		node[ piv2 ].reset( gob.transform.Find( "Complex/Doors/Piv2" ).gameObject );
		}


	public void reset()
		{
		float Pi = Mathf.PI;

		// Gate 0 (closed, at 0) and gate 8 (open, at pi) end the door motion in updateState; gates
		// 1 and 2 lie near those ends and only trigger the closing and opening sounds.
		angle.setGate( 0,  0f, -1 );
		angle.setGate( 1,  Pi * 0.25f, -1 );
		angle.setGate( 2,  Pi * 0.82f, +1 );
		angle.setGate( 8,  Pi * 1.0f, +1 );
		angle.update();

		stateChange = false;
		gotoState( BusDoorsState.Closed );
		}


	public void nextState()
		{
		stateChange = true;
		}


	public void updateState()
		{
		// The state is read once before any transition, so a state entered in this call is not
		// handled again until the next frame. For example, Closed plus a press goes to Opening
		// without the Opening block seeing the same press and reversing it.
		BusDoorsState curState = state;
		bool change = stateChange;
		// A press is consumed here whether or not the current state uses it.
		stateChange = false;

		if( curState == BusDoorsState.Closed  && change ) gotoState( BusDoorsState.Opening );

		if( curState == BusDoorsState.Opening )
			{
			// A press during motion reverses it; if the end gate is also hit in the same frame,
			// the later check wins.
			if( change )              gotoState( BusDoorsState.Closing );
			if( angle.gate[ 8 ].hit ) gotoState( BusDoorsState.Open );
			if( angle.gate[ 2 ].hit ) Sounds.play( Sound.BusDoorsOpen12, 0.6f );
			}

		if( curState == BusDoorsState.Open    && change ) gotoState( BusDoorsState.Closing );

		if( curState == BusDoorsState.Closing )
			{
			if( change )              gotoState( BusDoorsState.Opening );
			if( angle.gate[ 0 ].hit ) gotoState( BusDoorsState.Closed );
			if( angle.gate[ 1 ].hit ) Sounds.play( Sound.BusDoorsClose12, 1f );
			}
		}


	private void gotoState( BusDoorsState sta )
		{
		float DOOR_SPEED = 2;

		state = sta;
		// The resting states snap the angle exactly to their end gate and set speed to zero, so
		// any overshoot from the last move is dropped.
		if( sta == BusDoorsState.Closed  ) 
			{
			angle.value = angle.gate[ 0 ].pos;
			angle.speed = 0; 
			}

		if( sta == BusDoorsState.Opening ) 
			{
			angle.speed = +DOOR_SPEED;
			Sounds.play( Sound.BusDoorsOpen11, 1f );
			}

		if( sta == BusDoorsState.Open    ) 
			{
			angle.value = angle.gate[ 8 ].pos;
			angle.speed = 0; 
			}

		if( sta == BusDoorsState.Closing ) 
			{
			angle.speed = -DOOR_SPEED;
			Sounds.play( Sound.BusDoorsClose11, 1f );
			}
		angle.update();
		}


	public void animate()
		{
		float HPi = Mathf.PI / 2;

		angle.move();

		// Both pivots are at 0 degrees at angle 0 and swing in opposite directions: at angle pi,
		// piv1 is sin(pi/2)*45+45 = 90 and piv2 is sin(3pi/2)*45-45 = -90.
		node[ piv1 ].ay = Mathf.Sin( angle.value - HPi ) * 45f + 45f;
		node[ piv2 ].ay = Mathf.Sin( angle.value + HPi ) * 45f - 45f;

		node[ piv1 ].apply();
		node[ piv2 ].apply();
		}
	}


/// <summary>
/// Kept in an array, so reset and apply called on node[i] act on the array element itself.
/// </summary>
[System.Serializable]
public struct BusDoorNode
	{
	public GameObject gob;
	public float ay;

	public void reset( GameObject gob )
		{
		this.gob = gob;
		ay = 0;
		}

	public void apply()
		{	
		// Replaces the whole local rotation, so the pivot keeps only its Y angle.
		gob.transform.localEulerAngles = new Vector3( 0, ay, 0 );
		}
	}


[System.Serializable]
public struct BusFlags
	{
	public bool hasStopped;
	public bool doorsOpen;
	public bool doorsFree; 

	public void reset()
		{
		// Starts as a bus standing still, with closed doors and a clear door area.
		hasStopped = true;
		doorsOpen  = false;
		doorsFree  = true;
		}
	}

}
