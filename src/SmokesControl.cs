using UnityEngine;

namespace TCar
{
// manages active smoke balls
public class SmokesControl : MonoBehaviour
{
	public GameObject	smokeBalls;
	public GameObject	smokeClouds;
	public GameObject	prefabBall1;
	public GameObject	prefabBall2;
	public GameObject	prefabCloud;
	public GameObject	transformer;
	public Camera		mainCamera;
	
	public SmokePool	balls; // smoke balls
	public SmokePool	clouds; // exhausting puffs

	// functions

	public void init()
	{
		// init refs
		Smokes.init(this);
		balls = Smokes.balls;
		clouds = Smokes.clouds;
	}
}
}
