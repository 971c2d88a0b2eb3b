using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps four roads placed end to end along Z and recycles the rearmost one ahead of the rider.
/// </summary>
public class RoadGenerator : MonoBehaviour
{
	//Script used to spawn the road prefabs
	//Reference to the player
	private Transform player;
	//List of road prefabs we can spawn
	public List<GameObject> roadPrefabs;
	/// <summary>
	/// Index in this list is the road ID used by every other list here; IDs are never reordered.
	/// </summary>
	List<GameObject> roadInstanceList = new List<GameObject>();
	//List of road IDs from original list (former)
	List<int> roadIdsOriginal = new List<int>();
	//List of road IDs to be used in random spawning (actual list)
	List<int> roadIdsForRandom = new List<int>();
	//List used to keep the IDs of the roads that are active
	int[] roadIdsCurrent = new int[4];
	//Variables to keep a track on how many roads are deactivated and switching
	int numRoadsActive = 4;
	//Min roads we need to cycle through
	int minRoads = 9;
	//Boolean to keep track of if the road has just moved positions
	bool roadMoved = false;
	//Max player turn distance
	float maxPositionX = 8.0f;
	float minPositionX = -8.0f;
	float minPositionY = -5.0f;
	//Variables for the road position update
	float blockSize;
	float halfSize;
	/// <summary>
	/// Starts one block behind the origin so the first road covers the player's spawn area.
	/// </summary>
	float nextPositionZ;
	
	void Awake ()
	{
		//Initialize player lanes
		InitRoads ();
	}
	
	void InitRoads ()
	{	
		//Instantiate all the lane prefabs and set them as inactive initially
		for (int i = 0; i < roadPrefabs.Count; i++) {
			GameObject roadInstance = (GameObject)Instantiate (roadPrefabs [i]);
			roadInstance.name = "Road_" + roadInstanceList.Count;
			roadInstance.SetActive (false);
			roadInstanceList.Add (roadInstance);
			//Add to former list
			roadIdsOriginal.Add (roadInstanceList.Count - 1);
		}
		
		//Check if we have enough lanes spawned to fit the minimum required
		if (roadInstanceList.Count < minRoads) {
			//Instantiate enough of the 1st level roads to have enough roads spawned
			int dif = minRoads - roadInstanceList.Count;
			// The loop runs dif + 1 times, so this yields minRoads + 1 instances when topping up.
			for (int i = 0; i <= dif; i++) {
				GameObject roadInstance = (GameObject)Instantiate (roadPrefabs [0]);	
				roadInstance.name = "Road_" + roadInstanceList.Count;
				roadInstance.SetActive(false);
				roadInstanceList.Add (roadInstance);
				//Add to former list
				roadIdsOriginal.Add (roadInstanceList.Count - 1);
			}
		}
		
		//Store the complete run cycle of roads in random list
		roadIdsForRandom.AddRange (roadIdsOriginal);
		
		//Get 1st road
		GameObject road = roadInstanceList [0];// for the road size calculation
		//Activate it
		road.SetActive (true);
		//Get its size (length/z)
		blockSize = road.GetComponent<BoxCollider>().bounds.size.z;
		// The collider bounds are read while active because an inactive object reports empty
		// bounds.
		road.SetActive (false);
		//Get the start position of this road
		nextPositionZ = blockSize * -1.0f;
		//Assign middle half way position of this road
		halfSize = blockSize / 2.0f;
		
		//Spawn the initial X roads as set in global
		for (int i = 0; i < numRoadsActive; i++) {
			//Get a random ID from random list
			int randomRoadIndex = Random.Range (0, roadIdsForRandom.Count);
			// The pick is removed from the free list, so the four active roads are always distinct
			// instances.
			int newRoadIndex = roadIdsForRandom [randomRoadIndex];
			//Add ID to current list to keep track
			roadIdsCurrent [i] = newRoadIndex;
			//Remove ID from random list
			roadIdsForRandom.Remove (newRoadIndex);
			//Get the road and set its new position
			roadInstanceList [newRoadIndex].transform.position = new Vector3 (0, 0, nextPositionZ);
			//SEt it active
			roadInstanceList [newRoadIndex].SetActive (true);
			//Increase next position by size of the road object
			nextPositionZ += blockSize;
		}
	}
	
	void Start ()
	{
		player = GameObject.FindGameObjectWithTag ("Player").transform;
	}
	
	void Update ()
	{
		//Game play
		if (GameController.instance.gameState == GameController.GameState.Playing) {
			//This block is used to 'cycle' through all the roads repeatedly
			//Set a offset where we get get the next lane as the player reaches half way on the current lane
			//Calculated using current block Z in list + half size of block
			if (player.transform.position.z >= roadInstanceList [roadIdsCurrent [1]].transform.position.z + halfSize && !roadMoved) {
				roadMoved = true;
				//Set the next road
				SetNextRoad ();
				roadMoved = false;
			}
			
			// Leaving the road sideways or falling below minPositionY ends the run immediately.
			if(player.transform.position.x < minPositionX || player.transform.position.x > maxPositionX || player.transform.position.y < minPositionY)
			{
				PlayerSoundManager.instance.Pause();
				SoundManager.instance.PlayClipCrash();
				GameController.instance.gameState = GameController.GameState.GameOver;
				ScoreManager.instance.SetGameOver();
			}
		}
	}
	
	//Used to cycle a new road when player reaches blockSize/2 point
	void SetNextRoad ()
	{
		//Block that gets the next road to the current list
		//Set last road in the cycle inactive and add it to random list
		int tempRoadIndex = roadIdsCurrent [0];
		// The oldest road is returned to the free pool before the pick, so it can be chosen again
		// at once.
		roadIdsForRandom.Add (tempRoadIndex);
		//Disable the road;
		roadInstanceList [tempRoadIndex].SetActive (false);
		//Update the road list
		roadIdsCurrent [0] = roadIdsCurrent [1];
		roadIdsCurrent [1] = roadIdsCurrent [2];
		// Shifting drops slot 0 and frees slot 3 for the new road; the array stays ordered back to
		// front.
		roadIdsCurrent [2] = roadIdsCurrent [3];
		//Pick a new road from random list and set it active
		int rndId = Random.Range (0, roadIdsForRandom.Count);
		int roadId = roadIdsForRandom [rndId];
		roadIdsCurrent [3] = roadId;
		roadIdsForRandom.Remove (roadId);
		
		//Get the lane and set its new position
		roadInstanceList [roadId].transform.position = new Vector3 (0, 0, nextPositionZ);
		//SEt it active
		roadInstanceList [roadId].SetActive (true);
		//Increase next position by size of the road object
		nextPositionZ += blockSize;
	}
}
