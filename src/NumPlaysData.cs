using UnityEngine;
using System;

/// <summary>
/// Persistent count of the plays today and of the days since the game was first played, kept in
/// GameData's DAYS section. On a new day the plays and the best distance of the day start again.
/// </summary>
public class NumPlaysData : MonoBehaviour {

	public static NumPlaysData instance;

	[HideInInspector]
	public int numPlays;
	[HideInInspector]
	public int numDays;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}

		// First played on the first day: 1
		numDays = (DateTime.Today - GameData.GetFirstTimePlayed().Date).Days + 1;

		// New day
		if (DateTime.Today > GameData.GetLastTimePlayed().Date)
		{
			GameData.SetNumPlaysToday(0);
			GameData.SetBestDistanceToday(0f);
		}
		GameData.SetLastTimePlayed();

		numPlays = GameData.GetNumPlaysToday();
	}

	public void ResetNumDays()
	{
		GameData.SetFirstTimePlayed();
		numDays = 1;
	}
}
