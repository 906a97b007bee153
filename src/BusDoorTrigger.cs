/*
 * Watches the bus doorway: every frame it marks the doorway free when no structure overlaps a
 * small sphere, and it tells objects tagged "Guy" when they step onto or off the door sill.
 */
using UnityEngine;




namespace TCar
{
public class BusDoorTrigger : MonoBehaviour
	{
	public GameObject sphere;
	public bool doorsFree;

	//---------------
	void Update() 
		{
		updateDoorsFree();
		}

	void updateDoorsFree()
		{
		doorsFree = ! Physics.CheckSphere(	sphere.transform.position, 
											0.099f,
											LayerMasks.anyStructure );
		}

	void OnTriggerEnter( Collider other ) 
		{
		updateDoorStates( other.gameObject, true );	
		}

	void OnTriggerExit( Collider other ) 
		{
		updateDoorStates( other.gameObject, false );
		}


	void updateDoorStates( GameObject go, bool inside ) 
		{
		if( go.tag == "Guy" )
			{
			GuyControl gc = go.GetComponent<GuyControl>();
			if( gc != null )
				gc.trip.onBusDoorSill = inside; 
			}
		}
	}
}
