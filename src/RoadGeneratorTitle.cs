using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Title-screen variant that cycles three roads and has no game-over checks.
/// </summary>
public class RoadGeneratorTitle : MonoBehaviour {

	//Reference to the player
	private Transform player;
	//List of road prefabs we can spawn
	public GameObject[] roadPrefabs;
	//List to hold the prefab instances in
	List<GameObject> roadInstanceList = new List<GameObject>();
	//List of road IDs from original list (former)
	List<int> roadIdsOrigial = new List<int>();
	//List of road IDs to be used in random spawning (actual list)
	List<int> roadIdsForRandom = new List<int>();
	//List used to keep the IDs of the roads that are active
	int[] roadIdsCurrent = new int[3];
	//Variables to keep a track on how many roads are deactivated and switching
	int numRoadsActive = 3;
	//Boolean to keep track of if the road has just moved positions
	bool roadMoved = false;
	//Variables for the road position update
	float blockSize;
	float halfSize;
	float nextPositionZ;

	void Awake ()
	{
		//Initialize player lanes
		InitRoads ();
	}

	void InitRoads ()
	{	
		//Instantiate all the lane prefabs and set them as inactive initially
		for (int i = 0; i < roadPrefabs.Length; i++) {
			// Names use the prefab index, so IDs match prefab order; at least four prefabs are
			// needed or the pick loop indexes an empty list.
			GameObject road = (GameObject)Instantiate (roadPrefabs [i]);
			road.name = "Road_" + i;
			road.SetActive (false);
			roadInstanceList.Add (road);
			//Add to former list
			roadIdsOrigial.Add (i);
		}
		
		
		//Store the complete run cycle of roads in random list
		roadIdsForRandom.AddRange (roadIdsOrigial);

		//Get 1st road
		GameObject tempRoad = roadInstanceList[0];// for the road size calculation
		//Activate it
		tempRoad.SetActive (true);
		//Get its size (length/z)
		blockSize = tempRoad.GetComponent<BoxCollider>().bounds.size.z;
		//Get the start position of this road
		nextPositionZ = blockSize * -1.0f;
		//Assign middle half way position of this road
		halfSize = blockSize / 2.0f;
	
		// Deactivated only after the size is read, since inactive colliders report zero bounds.
		tempRoad.SetActive (false);

		//Spawn the initial X roads as set in global
		for (int i = 0; i < numRoadsActive; i++) {
			//Get a random ID from random list
			int randomRoadIndex = Random.Range (0, roadIdsForRandom.Count);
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
		//This block is used to 'cycle' through all the roads repeatedly
		//Set a offset where we get get the next lane as the player reaches half way on the current lane
		//Calculated using current block Z in list + half size of block
		if (player.position.z >= roadInstanceList [roadIdsCurrent [1]].transform.position.z + halfSize && !roadMoved) {
			roadMoved = true;
			//Set the next road
			SetNextRoad ();
			roadMoved = false;
		}
	}

	//Used to cycle a new road when player reaches blockSize/2 point
	void SetNextRoad ()
	{
		//Block that gets the next road to the current list
		//Set last road in the cycle inactive and add it to random list
		int tempRoadIndex = roadIdsCurrent [0];
		roadIdsForRandom.Add (tempRoadIndex);
		//Disable the road;
		roadInstanceList [tempRoadIndex].SetActive (false);
		//Update the road list
		roadIdsCurrent [0] = roadIdsCurrent [1];
		// With three slots, one road stays behind the player and one ahead.
		roadIdsCurrent [1] = roadIdsCurrent [2];
		//Pick a new road from random list and set it active
		int rndId = Random.Range (0, roadIdsForRandom.Count);
		int roadId = roadIdsForRandom [rndId];
		roadIdsCurrent [2] = roadId;
		//Remove the road from the list
		roadIdsForRandom.Remove (roadId);

		//Get the road and set its new position
		roadInstanceList [roadId].transform.position = new Vector3 (0, 0, nextPositionZ);
		//SEt it active
		roadInstanceList [roadId].SetActive (true);
		//Increase next position by size of the road object
		nextPositionZ += blockSize;
	}
}
