using UnityEngine;

namespace TCar
{
// overlays score and prises on top of immersive game
public class ScoringControl : MonoBehaviour
{
	// links
	public GameObject scoreGob;
	public GameObject scoringGob;
	public GameObject prizePfab;
	public Camera guiCamera;
	public Camera mainCamera;

	// content
	public GameScore score;
	public Prize[] prizes;

	// functions

	public void	init()
	{
		// Scoring.init must run first, since score and prizes are read from Scoring afterwards.
		Scoring.init(this);
		score = Scoring.score;
		prizes = Scoring.ppool.prizes;
	}
}
}
