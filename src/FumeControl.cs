using UnityEngine;

namespace TCar
{
// manager of single fume puff

public class FumeControl : MonoBehaviour
{
	public int idx; 
	public Transform tm;
	public Transform tmi;
	public MeshRenderer mr;
	public State state;

	public float temp; // [1.0-0.0]
	public float size;
	public float sizeMax;
	public float time;
	public Vector3 pos;
	public Vector3 src;
	public float angle;
	public float speed;
	public float rotx;

	private CarNuker.Fabs fabs; // fume cloud material prefabs

	public enum State : int
	{
		Free,
		Used,
		Dumped
	};

	public void		init(int index)
	{
		// init internals
		idx = index;
		tm = transform.parent;
		tmi = transform;
		mr = gameObject.GetComponent<MeshRenderer>();
		fabs = CarNuker.Fabs.o;

		// reset vars
		reset(0f, 0f, 0f, 0f, State.Free);
	}

	public void		start(Vector3 source, float scale, float size, float sizeMax, float radius)
	{
		// setup vars
		reset
		(
			size: size*scale,
			sizeMax: sizeMax*scale,
			temp: Random.Range(1f, 1.05f),
			speed: 1f*scale,
			state: State.Used
		);

		// position on source
		tm.gameObject.SetActive(true);
		tmi.localPosition = new Vector3(0f, 0f, -0.09f);

		// spawn puff around source
		src = source;
		pos = source + Random.onUnitSphere*radius;
		// A puff never spawns below ground level y = 0.
		if(pos.y < 0f) pos.y = 0f;

		// A zero-time step sets the direction and rotation without advancing time or cooling.
		process(0f);

		apply();
	}

	public void		update(float dt)
	{
		// The position is read back from the transform each frame, so the transform, not pos,
		// holds the state between frames.
		pos = tm.localPosition;

		process(dt);
	
		apply();
	}

	private void	process(float dt)
	{
		// normals to calc a direction
		Vector3 sky = Vector3.up;
		// Directly above the source this horizontal offset is zero, and Normalize then yields
		// zero, so the puff only rises.
		Vector3 src = Vector3.Normalize(new Vector3(pos.x-this.src.x, 0, pos.z-this.src.z));

		// rotate, size up, move-up and cool the puff
		if(temp < 0.9f) angle = Mathf.MoveTowards(angle, 1.0f, dt*3.2f);
		if(temp < 0.9f) speed = Mathf.MoveTowards(speed, 0.0f, dt*1.3f);
		if(temp < 0.9f) size = Mathf.MoveTowards(size, sizeMax, dt*0.13f);
		// An angle of 0 points straight up; 1 points horizontally away from the source.
		Vector3 dir = Vector3.Slerp(sky, src, angle);
		pos += (dir*speed*2.2f)*dt;
		rotx -= 1080*(temp + 0.15f)*dt;
		temp = Mathf.MoveTowards(temp, 0f, 0.5f*dt);

		// incr. local time
		time += dt;
	}

	private void		apply()
	{
		// set speed-up dir
		Vector3 src = new Vector3(this.src.x, pos.y, this.src.z);
		tm.LookAt(src);

		// local fume rotation
		tm.Rotate(rotx, 0f, 0f);

		// -- select and set material with respect to temperature and looking from camera
		// material is located in fume head
		Vector3 dir0 = (src - pos).normalized; // dirSpeedUp
		Vector3 dir1 = tm.forward;
		float dot = Vector3.Dot(dir1, dir0); // where is camera from the fume

		// modify temperature
		float t0 = -dot*Mathf.Clamp(temp*0.8f, 0f, 0.6f);
		float t1 = Mathf.Min(0.2f, temp);
		// The floor min(0.2, temp) keeps a warm puff from being shaded colder than 0.2 by the view
		// angle alone.
		float t2 = Mathf.Clamp(temp + t0, t1, 1f);
		// A hotter t2 picks a lower index. With 5 materials, t2 = 0.5 gives index 2; t2 = 0 gives
		// 5, clamped to 4.
		int idx = Mathf.Clamp((int)((1f - t2)*fabs.fumes.Length), 0, fabs.fumes.Length-1);
		mr.material = fabs.fumes[idx].mr.material;

		// -- move fume
		tm.localPosition = pos;

		// scale puff with its temperature
		tmi.localScale = new Vector3(size, size, 1f);

		// orientation to camera
		tmi.rotation = CameraControl.o.mainCam.tm.rotation;

		// After 2 s the puff ends as Dumped, which is distinct from Free set by free().
		if(time > 2f)
		{
			dump();
		}
	}

	public void 	free()
	{
		state = State.Free;
		tm.gameObject.SetActive(false);
	}

	private void	dump()
	{
		state = State.Dumped;
		tm.gameObject.SetActive(false);
	}

	private void	reset(float size, float sizeMax, float temp, float speed, State state)
	{
		time = 0f;
		rotx = 0f;
		angle = 0f;
		this.size = size;
		this.sizeMax = sizeMax;
		this.temp = temp;
		this.speed = speed;
		this.state = state;
	}
};

}
