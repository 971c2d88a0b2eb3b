using UnityEngine;

/// <summary>
/// A pooled traffic car or obstacle. It counts a close call when the rider passes it near its side,
/// and goes back to GameController's pool once the rider has left it behind.
/// </summary>
public class ObstacleCar : MonoBehaviour {

	[Tooltip("How many copies are pooled, from 1 (rare) to 5 (common).")]
	public int commonLevel = 1;
	[HideInInspector]
	public int lane;

	private float closeCallDistance = 2.5f; // in meters, side distance between centers
	private float leftBehindDistance = 30f; // in meters
	private bool passed;

	void OnEnable()
	{
		passed = false;
	}

	void Update()
	{
		if (GameController.instance.gameState != GameController.GameState.Playing)
			return;

		Vector3 playerPosition = GameController.instance.playerTransform.position;
		float distanceZ = playerPosition.z - transform.position.z;

		// Close call: checked once, when the rider goes past
		if (!passed && distanceZ > 0f)
		{
			passed = true;

			if (Mathf.Abs(playerPosition.x - transform.position.x) <= closeCallDistance)
				ScoreManager.instance.AddCloseCall();
		}

		// Left behind: back to the pool. The pool id is the number after the last "_" of the name.
		if (distanceZ > leftBehindDistance)
		{
			gameObject.SetActive(false);

			int id = int.Parse(name.Substring(name.LastIndexOf('_') + 1));
			if (CompareTag("Obstacle"))
				GameController.instance.obstaclesIdsNoActive.Add(id);
			else
				GameController.instance.carIdsNoActive.Add(id);
		}
	}
}
