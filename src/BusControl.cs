/*
 * Drives a bus on top of the shared car control: each update merges the player's D key into the
 * action state, toggles the doors on a press, then animates the doors, refreshes the flags that
 * passengers read and keeps the router pointed at the next bus stop. init must run before update,
 * because it loads the passenger seats, doors and router.
 */
using UnityEngine;

namespace TCar
{
public class BusControl : CarSubControl 
	{
	public BusDoorTrigger doorTrigger;
	public BusGuys  	  guys       = new BusGuys(); 
	public BusFlags		  flags      = new BusFlags(); 
	public BusDoors       doors      = new BusDoors();
	public SceneRouter	  router     = new SceneRouter();

 	//--------------------------
  	public override void init( CarControl cc )
		{
		base.init( cc );

		engine.initSounds( Sound.BusMotorStart11,
						   Sound.BusMotorStart12, 
						   Sound.BusMotorIdling10, 
						   Sound.BusMotorRunning10, 
						   Sound.BusMotorStop10,
						   Sound.BusMotorBraking10 );
		engine.setPitches( 1f, 1f );

		guys.loadComponents( cc.gameObject.name + "/Complex/Guys" );
		flags.reset();
		router.init( gameObject );

		doors.init( gameObject );
		doors.reset();
		}


	/// <summary>
	/// Restoring a save brings back the base car state but always restarts the doors closed.
	/// </summary>
	public override void import( Save.SaveCar o )
		{
		base.import( o );
		doors.reset();	
		}


	//---------------
	public override void update( CarActions ca )
		{
		feedInputActions( ca );
		onInputActions();
		updateFrame();
		}


	public override void feedInputActions( CarActions ca )
		{
		base.feedInputActions( ca );

		if( cc.taken )
			{
			// The key is merged only while the car is taken, so an untaken bus never toggles its
			// doors.
			actions.keyD.down |= ca.keyD.down; 
			}
		}


	public override void onInputActions()
		{
		base.onInputActions();

		if( actions.keyD.down > 0 )
			doors.nextState();
		}


	//--------------
	public override void updateFrame()
		{
		base.updateFrame();

		doors.updateState();
		doors.animate();
		updateFlags();

		// only work when found next bus-stop
		router.findNextGoal( SceneGoalType.BusStop );
		router.updateFoundGoal( SceneGoalType.BusStop );
		}


	public void updateFlags()
		{
		// Counts as stopped when forward speed is below 0.1 and turn speed below 1 in magnitude;
		// passengers rely on this to approach the door and to get off.
		flags.hasStopped = ( Mathf.Abs( cc.motion.fore.speed ) < 0.1f && Mathf.Abs( cc.motion.turn.speed ) < 1f );
		flags.doorsOpen = ( doors.state == BusDoorsState.Open );
		flags.doorsFree = doorTrigger.doorsFree;
		}
	}
	
}
