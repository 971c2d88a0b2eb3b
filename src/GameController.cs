/*
 * Builds and runs the road traffic. Awake spawns the selected player prefab and points the camera
 * at it. Start fills pools of disabled cars and obstacles, places two opening rows ahead of the
 * player and leaves the game Paused behind a countdown. SetPaused(false) switches to Playing and
 * starts a coroutine that waits a speed-dependent time, then activates pooled objects a fixed
 * distance ahead in the lanes. The public carIdsNoActive and obstaclesIdsNoActive lists hold pool
 * indices of free instances, and spawning removes indices from them. Update shortens the spawn
 * spacing as the player covers distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

	public static GameController instance;

	// Game states
	public enum GameState { Playing, Paused, GameOver, Loading }
	/// <summary>
	/// CarControl checks this every frame and moves only while it is Playing.
	/// </summary>
	public GameState gameState;

	[HideInInspector]
	public Transform playerTransform;
	private BikeControl playerControl;

	public List<GameObject> playerPrefabs;
	[Tooltip("At least 5 cars with commonLevel of 4 or 5. The first one should be common.")] 
	public List<GameObject> trafficCarsPrefabs;
	public List<GameObject> obstaclePrefabs;
	
	private int targetFPS = 60;

	// 4 lanes
	public Transform[] lanes = new Transform[4];

	// Traffic and obstacle cars
	private float trafficCarsDelay = 70f; // in meters. Will calculate the delay depending on the player speed.
	/// <summary>
	/// Once the spacing is at or below this value, each further reduction needs twice the distance.
	/// </summary>
	private float pointToIncreaseDifficultySlower = 50f; // in meters
	private float trafficCarsDelayDecreaseStep = 5f; // in meters
	private float minTrafficCarsDelay = 40f; // in meters
	private float distanceZBetweenCars = 150f;
	private float distanceZBetweenCarsSuperHighSpeed = 115f;
	
	private float difficultyIncreaseDistance = 500f; // in meters
	private float difficultyIncreaseNextDistance = 500f;
	private Vector3 playerPositionStart = new Vector3();

	private List<GameObject> trafficCarsInstanceList = new List<GameObject>();
	private List<GameObject> obstacleInstanceList = new List<GameObject>();
	[HideInInspector]
	public List<int> carIdsNoActive = new List<int>();
	private int minGeneratedTrafficObjets = 50;
	[HideInInspector]
	public List<int> obstaclesIdsNoActive = new List<int>();
	private int minGeneratedObstacles = 25;

	/// <summary>
	/// If no prefab name matches the saved character, including the empty default, the first prefab
	/// is used. playerControl is read from BikeControl.instance after instantiation; its speed and
	/// transform drive spawning and difficulty.
	/// </summary>
	void Awake()
	{
		instance = this;

		// Set target FPS
    	Application.targetFrameRate = targetFPS;

		// Search the player to use
		string charSelected = GameData.GetCharacterSelected();
		int charIndex = 0;
		for (int i = 0; i < playerPrefabs.Count; i++)
		{
			if (playerPrefabs[i].name == charSelected)
			{
				charIndex = i;
				break;
			}
		}

		// Instantiate player
		GameObject player = Instantiate(playerPrefabs[charIndex], playerPositionStart, Quaternion.identity);

		playerTransform = player.transform;
		playerControl = BikeControl.instance;

		Camera.main.GetComponent<FollowTarget>().target = playerTransform;

		// Track the event
		if (AnalyticsIntegration.instance != null)
			AnalyticsIntegration.instance.EventRunStarted(player.name, SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// The pools must exist first, because AddTrafficObjects takes instances from them. With delay
	/// 50 and end 100, the loop places rows at player z + 50 and + 100 before the countdown.
	/// </summary>
	void Start()
	{
		// instantiate needed cars
		GenerateCarInstanceList();
		GenerateObstacleInstanceList();

		// Start generate instances
		float delay = 50f;
		float zPosStart = 100f;
		float zPosCurrent = playerTransform.position.z + delay;
		float zPosEnd = playerTransform.position.z + zPosStart;
		while (zPosCurrent <= zPosEnd)
		{
			AddTrafficObjects(zPosCurrent);

			zPosCurrent += delay;
		}

		gameState = GameState.Paused;
		UIManager.instance.ShowResumeCountDown();
	}

	/// <summary>
	/// Every 500 m, the spacing drops by 5 until it reaches 40. From 70 it falls to 65, 60, 55 and
	/// 50 at 500, 1000, 1500 and 2000 m. At 2500 m, with the spacing still at 50, the next mark
	/// moves to 3500, where 45 drops to 40; after that no further change happens.
	/// </summary>
	void Update()
	{
		if (playerControl.transform.position.z > difficultyIncreaseNextDistance)
		{
			if (trafficCarsDelay > minTrafficCarsDelay)
			{
				difficultyIncreaseNextDistance += difficultyIncreaseDistance;

				if (trafficCarsDelay <= pointToIncreaseDifficultySlower) // a little slower
					difficultyIncreaseNextDistance += difficultyIncreaseDistance;

				trafficCarsDelay -= trafficCarsDelayDecreaseStep;
			}
		}
	}

	/// <summary>
	/// Each prefab gets commonLevel instances, at least one, because the first is made before the
	/// loop that starts at 2; commonLevel 4 gives four. commonLevel is read from each prefab's
	/// ObstacleCar component. If the pool is still under 50, copies of the first prefab top it up,
	/// which is why that prefab should be a common car.
	/// </summary>
	private void GenerateCarInstanceList()
	{
		GameObject go;
		foreach (GameObject carPrefab in trafficCarsPrefabs)
		{
			go = Instantiate(carPrefab);
			ObstacleCar car = carPrefab.GetComponent<ObstacleCar>();
			int commonLevel = car.commonLevel;
			go.name = carPrefab.name + "_" + trafficCarsInstanceList.Count;
			go.SetActive(false);

			trafficCarsInstanceList.Add(go);
			// The pushed index is the slot just added, so free indices always point at existing
			// pool entries.
			carIdsNoActive.Add(trafficCarsInstanceList.Count - 1);

			// instantiate copies of the car
			for (int i = 2; i <= commonLevel; i++)
			{
				go = Instantiate(carPrefab);
				go.name = carPrefab.name + "_" + trafficCarsInstanceList.Count;
				go.SetActive(false);

				trafficCarsInstanceList.Add(go);
				carIdsNoActive.Add(trafficCarsInstanceList.Count - 1);
			}
		}

		// instantiate random copies of the first car
		if (trafficCarsInstanceList.Count < minGeneratedTrafficObjets)
		{
			int randomCopies = minGeneratedTrafficObjets - trafficCarsInstanceList.Count;

			for (int i = 0; i <= randomCopies; i++)
			{
				go = Instantiate(trafficCarsPrefabs[0]);
				go.name = trafficCarsPrefabs[0].name + "_" + trafficCarsInstanceList.Count; ;
				go.SetActive(false);
				trafficCarsInstanceList.Add(go);

				carIdsNoActive.Add(trafficCarsInstanceList.Count - 1);
			}
		}
	}

	/// <summary>
	/// Makes one instance of each prefab, then whole rounds of every prefab until there are at
	/// least 25, so the pool can overshoot: 4 prefabs give 28. An empty prefab list leaves both
	/// lists empty, and the coroutine then never calls AddObstacles.
	/// </summary>
	private void GenerateObstacleInstanceList()
	{
		if (obstaclePrefabs.Count > 0)
		{
			GameObject go;
			foreach (GameObject obstaclePrefab in obstaclePrefabs)
			{
				go = Instantiate(obstaclePrefab);
				go.name = obstaclePrefab.name + "_" + obstacleInstanceList.Count;
				go.SetActive(false);
				obstacleInstanceList.Add(go);
				
				obstaclesIdsNoActive.Add(obstacleInstanceList.Count - 1);
			}

			while (obstacleInstanceList.Count < minGeneratedObstacles)
			{
				foreach (GameObject obstaclePrefab in obstaclePrefabs)
				{
					go = Instantiate(obstaclePrefab);
					go.name = obstaclePrefab.name + "_" + obstacleInstanceList.Count;
					go.SetActive(false);
					obstacleInstanceList.Add(go);
					
					obstaclesIdsNoActive.Add(obstacleInstanceList.Count - 1);
				}
			}
		}
	}

	/// <summary>
	/// The coroutine is started and stopped by its string name, which StopCoroutine(string) needs
	/// in order to find it. The state is set to Playing first, because the coroutine's loop ends at
	/// once otherwise.
	/// </summary>
	public void SetPaused(bool paused)
	{
		if (paused)
		{
			gameState = GameState.Paused;
			StopCoroutine("GenerateTrafficObjects");
			PlayerSoundManager.instance.Pause();
		}
		else
		{
			gameState = GameState.Playing;
			StartCoroutine("GenerateTrafficObjects");
			PlayerSoundManager.instance.Play();
		}
	}

	/// <summary>
	/// The wait is spacing divided by speed, so 70 m at 20 m/s gives 3.5 s. From speed.z 140 up to
	/// 190 the wait halves; from 190 it quarters, and rows spawn 115 instead of 150 ahead.
	/// </summary>
	private IEnumerator GenerateTrafficObjects()
	{
		float sec = 0f;
		while (gameState == GameState.Playing)
		{
			sec = trafficCarsDelay / playerControl.speed.z;
			float distanceZToUse = distanceZBetweenCars;

			if (playerControl.speed.z >= 140f && playerControl.speed.z < 190f)
				sec = (trafficCarsDelay * 0.5f) / playerControl.speed.z;
			else if (playerControl.speed.z >= 190f)
			{
				sec = (trafficCarsDelay * 0.25f) / playerControl.speed.z;
				distanceZToUse = distanceZBetweenCarsSuperHighSpeed;
			}

			yield return new WaitForSeconds(sec);

			AddTrafficObjects(playerTransform.position.z + distanceZToUse);

			if (obstaclesIdsNoActive.Count > 0)
				AddObstacles (playerTransform.position.z + distanceZToUse);
		}
	}

	/// <summary>
	/// Each lane gets a car with a 50% chance, since the integer Random.Range(0, 2) excludes 2. At
	/// most three of the four lanes fill, so at least one stays open. Cars get up to ±7.5 of jitter
	/// along z and ±0.5 across. Removing by value takes out exactly the chosen slot, because each
	/// index appears once.
	/// </summary>
	private void AddTrafficObjects (float zPos)
	{
		int lanesOccupie = 0;

		for (int i = 0; i < lanes.Length; i++)
		{
			bool canInstantiate = (Random.Range(0, 2) == 1); // 50% possibilities

			// At least one lane must be free
			if (canInstantiate && lanesOccupie < lanes.Length - 1)
			{
				lanesOccupie++;

				// Calcule new generation position
				float z = (-7.5f) + Random.Range(0f, 15f);
				float x = (-0.5f) + Random.Range(0f, 1f);
				int randomIndex = Random.Range(0, carIdsNoActive.Count);
				int pos = carIdsNoActive[randomIndex];

				GameObject obj = trafficCarsInstanceList[pos];
				carIdsNoActive.Remove(pos);
				
				// Reset positions and active
				obj.transform.position = new Vector3(lanes[i].transform.position.x + x, 0, zPos + z);
				ObstacleCar car = obj.GetComponent<ObstacleCar>();
				car.lane = i;
				obj.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Uses the same lane rule with a 1 in 6 chance per lane and no jitter, so each obstacle sits
	/// on the lane centre at exactly zPos.
	/// </summary>
	private void AddObstacles (float zPos)
	{
		int lanesOccupie = 0;
		
		for (int i = 0; i < lanes.Length; i++)
		{
			bool canInstantiate = (Random.Range(0, 6) == 1); // 1 in 6 possibilities
			
			// At least one lane must be free
			if (canInstantiate && lanesOccupie < lanes.Length - 1)
			{
				lanesOccupie++;
				
				// Calcule new generation position
				float z = 0f;
				float x = 0f;
				int randomIndex = Random.Range(0, obstaclesIdsNoActive.Count);
				int pos = obstaclesIdsNoActive[randomIndex];
				
				GameObject obj = obstacleInstanceList[pos];
				obstaclesIdsNoActive.Remove(pos);
				
				// Reset positions and active
				obj.transform.position = new Vector3(lanes[i].transform.position.x + x, 0, zPos + z);
				obj.SetActive(true);
			}
		}
	}
}
