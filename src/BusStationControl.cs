/*
 * Marks a bus stop as occupied while a collider tagged TriggerBus or TriggerMini is inside its
 * trigger; passengers read busArrived to know when to board or get off.
 */
using UnityEngine;




namespace TCar
{
public class BusStationControl : MonoBehaviour 
	{
	public int 			index; 
	public int 			enterCount;
	public int 			leaveCount; 
	public bool    		busArrived;
	public bool    		miniArrived;
 
 	//-----------------------
	public void init( int index )
		{
		this.index = index; 
		reset();
		}

	public void reset()
		{
		busArrived = false; 
		miniArrived = false; 
	 	}


	public void import( Save.SaveBusStation o )
		{
		enterCount = o.enterCount; 
		leaveCount = o.leaveCount;
		busArrived = o.busArrived; 
		miniArrived = o.miniArrived; 
		}
	 

	//---------------
	void OnTriggerEnter( Collider other ) 
		{
		// The enter and leave counts include every collider, not just vehicles, and reset leaves
		// them unchanged.
		enterCount++;
		if( other.tag == "TriggerBus"  ) busArrived = true;
		if( other.tag == "TriggerMini" ) miniArrived = true;
		}

	void OnTriggerExit( Collider other ) 
		{
		leaveCount++;
		if( other.tag == "TriggerBus"  ) busArrived = false;
		if( other.tag == "TriggerMini" ) miniArrived = false;
		}
	}
}
