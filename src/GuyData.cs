/*
 * Holds a guy's body rig, walking state and bus-trip state. GuyRig finds ten limb objects under
 * the guy and swings them with phase-shifted sine curves. GuyMove keeps the speeds, the ramp scale
 * and the move state that GuyControl updates. GuyBusTrip keeps the boarding and leaving stops, the
 * door-sill and stop-range flags, and a phase timer.
 */
using UnityEngine;

namespace TCar
{
#region GUY_PARTS
	//-------------------
	//-------------------


	[System.Serializable]
	public class GuyRig
		{
		/// <summary>
		/// These are indices into node; load and the animation both use these fixed slots.
		/// </summary>
		private    int neck0     = 0;
		private    int head0     = 1;
		private    int arm1      = 2;
		private    int arm11     = 3;
		private    int arm2      = 4;
		private    int arm22     = 5;
		private    int leg1      = 6;
		private    int leg11     = 7;
		private    int leg2      = 8;
		private    int leg22     = 9;

		public  GuyNode[]  node;

		public float  animAngle;
		 
		public void load( GameObject gob )
			{
			node = new GuyNode[ 10 ]; 

			node[ neck0	].gob = gob.transform.Find( "Neck0" ).gameObject; 
			node[ head0	].gob = gob.transform.Find( "Neck0/Head0" ).gameObject; 
			node[ arm1	].gob = gob.transform.Find( "Arm1" ).gameObject; 
			node[ arm11	].gob = gob.transform.Find( "Arm1/Arm11" ).gameObject; 
			node[ arm2	].gob = gob.transform.Find( "Arm2" ).gameObject; 
			node[ arm22	].gob = gob.transform.Find( "Arm2/Arm22" ).gameObject; 
			node[ leg1	].gob = gob.transform.Find( "Leg1" ).gameObject; 
			node[ leg11	].gob = gob.transform.Find( "Leg1/Leg11" ).gameObject; 
			node[ leg2	].gob = gob.transform.Find( "Leg2" ).gameObject; 
			node[ leg22	].gob = gob.transform.Find( "Leg2/Leg22" ).gameObject; 
			}

		public void animationSet( float speed )
			{
			float Pi = Mathf.PI;
			float HalfPi = Pi / 2f;

			// The phase grows by the given step on each call and is kept for the next call.
			float animAnglePlus = animAngle + speed;

			// Arms and legs on opposite sides use a pi offset so they swing against each other,
			// and the lower segments add constant offsets. Example at phase 0: leg1 is 0 and leg11
			// is 40*sin(-pi/2)-40 = -80. Neck and head keep ax at 0.
			node[ arm1  ].ax = 35f * Mathf.Sin( animAnglePlus + Pi ) - 12f;
			node[ arm11 ].ax = 35f * Mathf.Sin( animAnglePlus - Pi * 0.375f ) + 40f;
			node[ arm2  ].ax = 35f * Mathf.Sin( animAnglePlus ) - 12f;
			node[ arm22 ].ax = 35f * Mathf.Sin( animAnglePlus - Pi * 1.375f ) + 40f;
			node[ leg1  ].ax = 45f * Mathf.Sin( animAnglePlus );
			node[ leg11 ].ax = 40f * Mathf.Sin( animAnglePlus - HalfPi ) - 40f;
			node[ leg2  ].ax = 45f * Mathf.Sin( animAnglePlus + Pi );
			node[ leg22 ].ax = 40f * Mathf.Sin( animAnglePlus + HalfPi ) - 40f;

			animAngle = animAnglePlus;
			}

		public void animationUpdate( float amp )
			{
			// Each node's whole local rotation is replaced by an X angle of -ax times amp, so an
			// amp of 0 holds the limbs straight and the neck and head always stay level.
			for( int n = 0; n < node.Length; n++ ) 
				node[ n ].gob.transform.localEulerAngles = new Vector3( -node[ n ].ax * amp, 0f, 0f ); 
			}
		}
	#endregion
	//-------------------
	//-------------------
	#region GUY_MOVE
	[System.Serializable]
	public class GuyMove 
		{
		[HideInInspector]
		public Vector3		posLast        = Vector3.zero;
		/// <summary>
		/// x holds the current value. For foreSpeed, z is the top forward speed; for turnSpeed, y
		/// and z are the lower and upper turn limits set in init.
		/// </summary>
		public  Vector3		foreSpeed      = Vector3.zero;
		public  Vector3		turnSpeed      = Vector3.zero;
		public  bool 		hits;
		public  float 		scale;
		public  GuyMoveState state          = GuyMoveState.Resting;
 
		public void init()
			{
			hits = false;
			scale = 0;
			foreSpeed = new Vector3( 0f, 0f, 2f );
			turnSpeed = new Vector3( 0f, -150f, 150f );
			setState( GuyMoveState.Resting );
			}

		public void import( Save.SaveGuyMove o )
			{
			hits      = o.hits;
			scale     = o.scale;
			state     = o.state;
			foreSpeed = o.foreSpeed;
			turnSpeed = o.turnSpeed;
			posLast   = o.posLast;
			}

		public void setState( GuyMoveState gmState )
			{
			state = gmState;
			}
		}
	#endregion
	//-------------------
	//-------------------
	#region GUY_BUSTRIP
	[System.Serializable]
	public struct GuyBusTrip
		{
		public bool onBusDoorSill;
		public bool inBusStopRange;  
		public BusStationControl bstop1;
		public BusStationControl bstop2;

		//internal
		public float timestamp;
		/// <summary>
		/// Back-reference used by updateFlags, so init must set it first.
		/// </summary>
		private GuyControl gc; 
 
		public void init( GuyControl gcIn )
			{
			gc = gcIn;
			}


		public void import( Save.SaveBusTrip o )
			{
			onBusDoorSill  = o.onBusDoorSill;
			inBusStopRange = o.inBusStopRange;
			bstop1         = o.bstop1;
			bstop2         = o.bstop2;
			timestamp      = o.timestamp;
			}

		public void phaseStart()
			{
			timestamp = Timing.ctime;
			}

		public bool phaseSince( float seconds )
			{
			// Measured from the last phaseStart, and strictly greater, so the result is false at
			// the exact moment the time is reached.
			return Timing.ctime > timestamp + seconds;
			}

		public void clearFlags()
			{
			onBusDoorSill  = false; 
			inBusStopRange = false;
			}

		public void updateFlags()
			{
			// If no stop has been found, the range flag keeps its last value.
			if( gc.router.find.bstop != null )
				{
				float dix = Vector3.Distance( gc.router.find.bstop.transform.position,
											  gc.gameObject.transform.position );   
				// In range means within 2 units of the found stop.
				inBusStopRange = ( dix < 2f ? true : false );
				}
			}


		public bool busArrivedStop1()
			{
			return bstop1 != null ? bstop1.busArrived : false;
			}


		public bool busArrivedStop2()
			{
			int t1 = ( bstop1 != null ? bstop1.index : -1 );
			int t2 = ( bstop2 != null ? bstop2.index : -1 );
			// Getting off needs the bus at a stop other than the boarding one, and a missing stop
			// counts as index -1. Example: after boarding at index 3, the bus reaching stop 3
			// gives false and stop 4 gives true.
			return bstop2 != null && bstop2.busArrived && t1 != t2;
			}
		}




	#endregion
	//-------------------
	//-------------------
}
