/*
 * Runs a walking passenger: each frame it steers the figure toward its router goal and animates
 * its limbs. A bus-trip story moves it through finding a stop, waiting, boarding, riding and
 * getting off. While riding, the figure is inactive and only the story step runs. The bus's seat
 * count, flags, door trigger and router are read and changed directly. start must run before
 * updateFrame, because it fetches the bus and sets up the rig, router, trip and body.
 */
using UnityEngine;

namespace TCar
{
public class GuyControl : MonoBehaviour 
	{
	public int              id;
	private BusControl 		bus;

	public GuyStory 		story;
	public GuyPhase 		phase;

	public GuyRig 			rig = new GuyRig();
	public GuyMove 			move = new GuyMove();
	public GuyBusTrip 		trip = new GuyBusTrip();
	public SceneRouter 		router = new SceneRouter();
	public BodyKinetics		kinex = new BodyKinetics();

	//--------------------------
	//--------------------------
	#region SETTING


	public void start()
		{
		bus = SceneControl.o.theBus;

		rig.load( gameObject );
		move.init();

		router.init( gameObject );

		phase = GuyPhase.Nothing;
		story = GuyStory.Nothing;

		trip.init( this );
		kinex.init( gameObject );
		}


	public void import( Save.SaveGuy o )
		{
		story = o.story;
		phase = o.phase;
		move.import( o.move );
		trip.import( o.trip );
		kinex.import( o.kinex );
		}


	#endregion
	//--------------------------
	//--------------------------
	#region 


	public void updateFrame()
		{
		// Movement is skipped while riding, because the figure is hidden inside the bus and its
		// position is set again when it gets off.
		if( phase != GuyPhase.RidingBus )
			{
			updateMoveStates();
			updateMoveVectors();
			moveGameObject();
			}

		updateStories();
		}


	#endregion
	//--------------------------
	//-------------------
	#region STORY_BUSTRIP


	public void startStory( GuyStory s )
		{
		story = s;
		trip.clearFlags();

		// Only Nothing and BusTrip set a phase; any other story keeps the current phase, and the
		// trip flags are cleared in every case.
		if( story == GuyStory.Nothing )
			phase = GuyPhase.Nothing;

		if( story == GuyStory.BusTrip )
			phase = GuyPhase.FindBusStop;	
		}


	public void updateStories()
		{
		if( story == GuyStory.BusTrip )
			updateStoryBusTrip();
		}

	public void updateStoryBusTrip()
		{
		// Refreshes the bus-stop range flag before the phase logic reads it.
		trip.updateFlags();

		switch( phase )
			{
			case GuyPhase.StartBusTrip:

				trip.phaseStart();
				phase = GuyPhase.FindBusStop;
			break;


			case GuyPhase.FindBusStop:

				router.findNextGoal( SceneGoalType.BusStop );
				router.updateFoundGoal( SceneGoalType.BusStop );

				// Waits more than 3 seconds after the last phaseStart and until the router has
				// found a stop; the stop stored is the one in the router's goal.
				if( trip.phaseSince( 3f ) && router.find.bstop != null )
					{
					trip.bstop1 = router.goal.bstop;
					phase = GuyPhase.WalkToBusStop;
					}
			break;


			case GuyPhase.WalkToBusStop:

				if( trip.inBusStopRange )
					phase = GuyPhase.WaitForBus;
			break;


			case GuyPhase.WaitForBus:

				if( trip.busArrivedStop1() )
					{
					// The bus door becomes the walking goal as soon as the bus is at the guy's
					// stop; the last argument changes from 1 to 0 once the bus has stopped.
					router.setGoal( bus.doorTrigger.gameObject, SceneGoalType.BusDoor, 1f ); 
					phase = GuyPhase.WalkToBus;
					}
			break;


			case GuyPhase.WalkToBus:

				if( bus.flags.hasStopped )
					{
					router.setGoal( bus.doorTrigger.gameObject, SceneGoalType.BusDoor, 0f ); 
					phase = GuyPhase.EnterBus;
					}
			break;


			case GuyPhase.EnterBus:

				// just Player needs to activate the trigger !
				if( trip.onBusDoorSill && bus.flags.doorsOpen )
					{
					// The guy is hidden and counted as a seated passenger, then given its prize.
					gameObject.SetActive( false );
					bus.guys.transferGuy( this );
					Scoring.awardPrize( CooSpace.World, gameObject, 5 );
					phase = GuyPhase.RidingBus;
					}
			break;		


			// While riding, bstop2 takes the stop the bus router has most recently found, so it
			// moves ahead as the bus drives.
			case GuyPhase.RidingBus:

				// follow the bus through bus-stops
				if( bus.router.find.bstop != null )
					trip.bstop2 = bus.router.goal.bstop;

				// get out, wait > stop > open door > time painted   
				if( trip.busArrivedStop2() && guyLeavesBus() )
					{
					// The exit pointer is placed 2 units in front of the door, with the door's
					// rotation, and becomes the goal, so the guy walks away from the bus after
					// appearing at the door.
					GameObject gbus = bus.doorTrigger.gameObject;
					GameObject gpnt = router.goal.pointer; 
					gpnt.transform.position = gbus.transform.position + gbus.transform.forward * 2;
					gpnt.transform.rotation = gbus.transform.rotation;

					router.setGoal( gpnt, SceneGoalType.Other, 0f );
					gameObject.transform.position = gbus.transform.position;
					gameObject.transform.rotation = gbus.transform.rotation;
					gameObject.SetActive( true );
					move.setState( GuyMoveState.Starting );
					// Starts the 5-second timer that LeaveBus checks.
					trip.phaseStart();

					// Frees the last seat, which also resets the bus's half-second leave ticker so
					// the next passenger waits its turn.
					bus.guys.transferGuy( null );
					Scoring.awardPrize( CooSpace.World, gameObject, 10 );
					phase = GuyPhase.LeaveBus;
					}
			break;		


			case GuyPhase.LeaveBus:

				// After 5 seconds the trip restarts: StartBusTrip resets the timer and goes back
				// to FindBusStop, so the guy rides again from the next stop it finds.
				if( trip.phaseSince( 5f ) )
					phase = GuyPhase.StartBusTrip;
			break;
			}
		}


	// look for the bus to stop
	// open doors
	// get out waits for 1 second delay each...
	private bool guyLeavesBus()
		{
		// All four conditions must hold; the ticker lets at most one passenger out per half
		// second.
		return bus.flags.hasStopped && bus.flags.doorsOpen && bus.flags.doorsFree && bus.guys.leaveTicker();
		}


	#endregion
	//-------------------
	//-------------------
	#region MOVE


	private void updateMoveStates()
		{
		SceneGoal gg = router.goal;
		GuyMoveState ss = move.state;
		Transform ht = gameObject.transform;

		// A sphere of radius 0.2, centred 0.4 ahead of the guy, detects structures blocking the
		// path.
		move.hits = Physics.CheckSphere( ht.position +
										 ht.up * 0f +
										 ht.forward * 0.4f, 0.2f, LayerMasks.anyStructure );
		gg.distanc = Vector3.Distance( ht.position, gg.go.transform.position );
		// The goal counts as reached within 0.5 units.
		gg.reached = ( gg.distanc < 0.5f ? true : false ); 

		// The checks use the state read at the start, so at most one move-state change happens per
		// frame; Starting and Stopping last until the speed scale has ramped fully.
		if( ss == GuyMoveState.Walking && ( move.hits || gg.reached ) )
			move.setState( GuyMoveState.Stopping );

		if( ss == GuyMoveState.Resting && !( move.hits || gg.reached ) )
			move.setState( GuyMoveState.Starting );

		if( ss == GuyMoveState.Starting && move.scale >= 1f )
			move.setState( GuyMoveState.Walking );

		if( ss == GuyMoveState.Stopping && move.scale <= 0f )
			move.setState( GuyMoveState.Resting );
		}


	private void updateMoveVectors()
		{
		float HalfPi = Mathf.PI / 2f;

		Vector3 objectPosition = transform.worldToLocalMatrix.MultiplyPoint3x4( router.goal.go.transform.position ); 
		// The angle to the goal is 0 straight ahead and negative when the goal lies to the right
		// (positive local x).
		float lookAngle = Mathf.Atan2( -objectPosition.x, objectPosition.z );

		// Example: a goal 45 degrees to the right gives a lookAngle of -pi/4, so percForward is
		// 0.5 and percTurn is 0.5. That makes the turn 125 degrees per second, inside the +-150
		// limits, and the forward speed 0.5 * 2 * scale. For goals behind the guy, percForward is
		// negative.
		float percForward = 1 - Mathf.Abs( lookAngle ) / ( HalfPi );
		float percTurn = -lookAngle / ( HalfPi );
		// At 1.2 per second, the scale goes from 0 to 1 in about 0.83 seconds; it changes only
		// while Starting or Stopping and is capped at 1.25.
		float speedAcc = 1.2f * Timing.dtime; 

		float scalar = move.scale; 
		if( move.state == GuyMoveState.Starting )
			scalar = Mathf.Clamp( scalar + speedAcc, 0, 1.25f ); 

		if( move.state == GuyMoveState.Stopping )
			scalar = Mathf.Clamp( scalar - speedAcc, 0, 1.25f ); 

		move.turnSpeed.x = Mathf.Clamp( percTurn * 250, move.turnSpeed.y, move.turnSpeed.z );
		move.foreSpeed.x = percForward * move.foreSpeed.z * scalar;
		move.scale = scalar; 
		}
	 

	private void moveGameObject()
		{
		// The move happens before posLast is updated, so animateGameObject still sees the previous
		// frame's position.
		transform.position += transform.forward * move.foreSpeed.x * Timing.dtime;
		transform.Rotate( 0, move.turnSpeed.x * Timing.dtime, 0 );
		animateGameObject();

		move.posLast = transform.position; 
		}


	private void animateGameObject()
		{
		// measure posLast to curPosition
		Vector3 travel = transform.position - move.posLast;
		// Only motion along the facing direction drives the stride. The value is the distance
		// covered this frame, so the animation phase advances with distance walked rather than
		// with time.
		Vector3 forward = Vector3.Project( travel, transform.forward );
		float speed = forward.magnitude;

		// measure anim speed
		float animAmp = move.scale;
		float animSpeed = speed * 7;

		rig.animationSet( animSpeed );
		rig.animationUpdate( animAmp );
		}


	#endregion
	}
}
