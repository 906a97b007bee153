using System;
using UnityEngine;
using TCar;

namespace TCar
{
[Serializable]
public class PanelTween
{
	public bool on;
	public float value;
	public float start;
	public float aim;
	public float speed;

	public void set(float v1, float v2, float speed, bool on)
	{
		this.on = on;
		value = v1;
		// start is kept so reached can tell the direction of travel.
		start = v1;
		aim = v2;
		this.speed = speed;
	}

	public void move( float dt )
	{
	    // Steps at most speed * dt per call and stops exactly at aim.
	    value = Mathf.MoveTowards( value, aim, speed * dt );
	}

	// DIRECTIONAL SAFETY: MOVEMENT CAN BE BOTH UP OR DOWN
	// aim SPAN MAY BE REVERSED
	public bool reached()
	{
		if( start <= aim )
			return value >= aim;
		return value <= aim;
	}
}



}
