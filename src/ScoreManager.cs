/*
 * Tracks a run's score from the bike's sampled speed, wheelies and close calls, and settles the
 * run when the game ends. While the game is playing, Update samples BikeControl.instance every
 * tenth frame. It adds score, tracks the streaks and pushes the figures to UIManager. Other code
 * calls AddCloseCall on a near miss and SetGameOver on a crash. SetGameOver waits about 0.8
 * seconds, then ShowGameOver turns the run totals into cash and reports them to game services. It
 * may then show the rate dialog, schedule a notification, show an ad and send an analytics event.
 */
using UnityEngine;
using System.Collections;

public class ScoreManager : MonoBehaviour
{
	public static ScoreManager instance;
	//Score
	float speed;
	float score;
	float timeOnHighSpeed;
	float totalTimeOnHighSpeed;
	/// <summary>
	/// Set in km/h and divided by 3.6 in Start, so 50 becomes about 13.9 and 100 about 27.8, in the
	/// same units as playerControl.speed.z.
	/// </summary>
	float minSpeedToScore = 50;
	float highSpeed = 100;
	int totalCloseCalls;
	int closeCallCombo;
	float closeCallTimer;
	/// <summary>
	/// Each close call in a combo is worth the combo count times 100, capped at 2500, which the
	/// 25th call in a streak reaches.
	/// </summary>
	int closeCallPoints = 100;
	int maxCloseCallPoints = 2500;
	float closeCallMaxTime = 5;
	float timeOnWheelie;
	float longestWheelie;
	float totalTimeOnWheelie;
	int frames;
	int speedInKmH;
	BikeControl playerControl;


	void Awake ()
	{
		// Assigned without a duplicate check, so each new instance replaces the previous one.
		instance = this;
	}

	void Start ()
	{
		playerControl = BikeControl.instance;
		minSpeedToScore = minSpeedToScore / 3.6f;
		highSpeed = highSpeed / 3.6f;
	}

	void Update ()
	{
		if (GameController.instance.gameState == GameController.GameState.Playing) {
			frames++;
			// The work runs once per 10 frames, so the time sums below multiply the current
			// frame's delta by 10 to approximate the time since the last sample.
			if (frames >= 10) {
				frames = 0;
				speed = playerControl.speed.z;
				CheckUnlockSpeedAchievement (speed);
				
				//Add score over time
				if (speed >= minSpeedToScore) {
					// Example: at speed 30 each sample adds 0.5 + 15 = 15.5.
					score += (0.5f + speed / 2.0f);
				}
				//Add score for playing in high speed
				if (speed >= highSpeed) {
					timeOnHighSpeed += Time.deltaTime * 10.0f;
					totalTimeOnHighSpeed += Time.deltaTime * 10.0f;
					// At speed 30, against a high speed of about 27.8, this adds about 2.2 more.
					score += (speed - highSpeed);
				} else {
					timeOnHighSpeed = 0;
					// Dropping below high speed ends the close-call combo as well as the
					// high-speed streak.
					closeCallCombo = 0;
				}
				
				//Count down close call timer
				if (closeCallTimer > 0) {
					closeCallTimer -= Time.deltaTime * 10.0f;
				} else {
					// Once the timer runs out, the next close call starts a new combo at 1.
					closeCallCombo = 0;
				}
				
				//Add score for wheelie only if speed is more than minimum speed
				if (playerControl.isWheelieActive) {
					timeOnWheelie += Time.deltaTime * 10.0f;
					totalTimeOnWheelie += Time.deltaTime * 10.0f;
					if (speed >= minSpeedToScore) {
						score += (0.5f + speed);
					}
					CheckUnlockWheelieAchievement (timeOnWheelie);
				} else {
					// A wheelie counts toward longestWheelie only once it ends, so a wheelie still
					// running at game over is not included.
					if (timeOnWheelie > longestWheelie) {
						longestWheelie = timeOnWheelie;
					}
					timeOnWheelie = 0;
				}
				
				UIManager.instance.UpdateHighSpeedTime (timeOnHighSpeed);
				UIManager.instance.UpdateScore (score);
				UIManager.instance.UpdateCloseCallCombo (closeCallCombo);
				UIManager.instance.UpdateWheelieTime (timeOnWheelie);
				
				CheckUnlockScoreAchievement (score);
			}
		}
	}

	public void AddCloseCall ()
	{
		// Uses the speed from the last sample, so near misses below high speed earn nothing and
		// leave the combo as it was.
		if (speed >= highSpeed) {
			closeCallTimer = closeCallMaxTime;
			closeCallCombo++;
			totalCloseCalls++;
			// This local score hides the field of the same name, which is why the running total is
			// updated through this.score.
			int score = closeCallCombo * closeCallPoints;
			if (score > maxCloseCallPoints) {
				score = maxCloseCallPoints;
			}
			UIManager.instance.UpdateCloseCall (score);
			this.score += score;
			CheckUnlockOvertakeAchievement ();
		}
	}

	public void SetGameOver ()
	{
		UIManager.instance.ShowBrokenGlass ();
		//Coroutine to show game over
		StartCoroutine (ShowGameOverWindow ());
	}

	IEnumerator ShowGameOverWindow ()
	{
		float timer = 0.8f;
		// Counts down by frame time, so the broken glass appears at once and the window follows
		// about 0.8 seconds later.
		while (timer >= 0) {
			timer -= Time.deltaTime;
			yield return 0;
		}
		ShowGameOver ();
	}

	void ShowGameOver ()
	{
		//Local vars to calculate score
		float distance = playerControl.transform.position.z;
		// Example: distance 1000, 5 close calls, 10 units of high-speed time and 4 of wheelie time
		// give 200 + 100 + 50 + 40 = 390 cash.
		int distanceScore = Mathf.RoundToInt (distance * 0.2f);
		int overtakeScore = totalCloseCalls * 20;
		int highSpeedScore = Mathf.RoundToInt (totalTimeOnHighSpeed / 0.2f);
		int wheelieScore = Mathf.RoundToInt (totalTimeOnWheelie / 0.1f);
		int cashReceived = distanceScore + overtakeScore + highSpeedScore + wheelieScore;

		//Set player score
		int tempCash = GameData.GetCash ();
		// The saved cash is read, added to and written back, so the window receives both this
		// run's earnings and the new balance.
		tempCash += cashReceived;
		GameData.SetCash (tempCash);

		//Show unity UI game over window
		UIManager.instance.ShowGameOverWindow (score, distance, totalCloseCalls, totalTimeOnHighSpeed, totalTimeOnWheelie, 
		                                       distanceScore, overtakeScore, highSpeedScore, wheelieScore, cashReceived, tempCash);

		//Send highscores
		GameServicesManager.ReportHighScore (score);
		GameServicesManager.ReportMaxDistance (distance);
		GameServicesManager.ReportMaxOvertakes (totalCloseCalls);
		GameServicesManager.ReportLongestWheelie (longestWheelie);

		//Update data for plays
		NumPlaysData.instance.numPlays++;
		GameData.SetNumPlaysToday (NumPlaysData.instance.numPlays);

		//Used to skip the interstitial ad when the rate us dialog is shown
		bool turnOffFyberAds = false;
		// The rate dialog needs the flag set, a new best distance for today, at least two plays
		// and at least two days. When it opens, the interstitial below is skipped.
		if (GameData.GetShowRateUsDialog ()) {
			//Check if we are setting a new best distance
			float bestDistanceToday = GameData.GetBestDistanceToday ();
			if (distance > bestDistanceToday) {
				//Save the new best distance
				GameData.SetBestDistanceToday (distance);
				//Show Rate Us Dialog
				//Show it only if we played the game more than 2 times and 2 diiferent days
				if (NumPlaysData.instance.numPlays >= 2 && NumPlaysData.instance.numDays >= 2) {
					UIManager.instance.ShowRateUsDialog();
					turnOffFyberAds = true;
				}
			}
		}		
		//Schedule Local notification for tomorrow		
		bool notifications = GameData.GetNotifications ();
		if (notifications && NotificationManager.instance != null) {
			//Show it only if we played the game more than 2 times
			if (NumPlaysData.instance.numPlays >= 2) {
				NotificationManager.instance.ScheduleNotification ();
			}
		}

		//Ads
		//Show regular ads
		if (AdsInit.instance.adsCoolDown <= 0 && !turnOffFyberAds) {
			AdsManager.ShowInterstitialAd ();
			AdsInit.instance.ResetAdsCoolDown ();
		}

		//Custom analytics event
		AnalyticsIntegration.instance.EventRunFinished (distance / 1000.0f, Mathf.RoundToInt (score), totalCloseCalls, cashReceived);
	}

	//-----------
	//ACHIEVEMENTS
	//-----------
	public void CheckUnlockOvertakeAchievement ()
	{
		//Overtake Achievements
		if (totalCloseCalls >= 1 && totalCloseCalls < 3) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQCw");
		} else if (totalCloseCalls >= 3 && totalCloseCalls < 5) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQDA");
		} else if (totalCloseCalls >= 5 && totalCloseCalls < 7) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQDQ");
		} else if (totalCloseCalls >= 10 && totalCloseCalls < 12) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQDg");
		} else if (totalCloseCalls >= 25 && totalCloseCalls < 27) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQDw");
		}
	}

	public void CheckUnlockSpeedAchievement (float speed)
	{
		//Speed Achievements
		speedInKmH = Mathf.RoundToInt (speed * 3.6f);
		if (speedInKmH >= 100 && speedInKmH < 130) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQBQ");
		}
		if (speedInKmH >= 120 && speedInKmH < 150) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQBg");
		}
		if (speedInKmH >= 140 && speedInKmH < 170) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQBw");
		}
		if (speedInKmH >= 160 && speedInKmH < 190) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQCA");
		}
		if (speedInKmH >= 180 && speedInKmH < 210) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQCQ");
		}
		if (speedInKmH >= 200 && speedInKmH < 230) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQCg");
		}
	}

	public void CheckUnlockScoreAchievement (float score)
	{
		//Score Achievements
		if (score > 5000 && score < 7000) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQFQ");
		} else if (score > 10000 && score < 15000) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQFg");
		} else if (score > 25000 && score < 35000) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQFw");
		} else if (score > 50000 && score < 60000) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQGA");
		}
	}

	public void CheckUnlockWheelieAchievement (float wheelieTime)
	{
		//Wheelie Achievements
		if (wheelieTime >= 3 && wheelieTime < 5) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQEA");
		} else if (wheelieTime >= 5 && wheelieTime < 7) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQEQ");
		} else if (wheelieTime >= 10 && wheelieTime < 12) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQEg");
		} else if (wheelieTime >= 25 && wheelieTime < 27) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQEw");
		} else if (wheelieTime >= 60 && wheelieTime < 62) {
			GameServicesManager.UnlockAchievement ("CgkIluP2lOAGEAIQFA");
		}
	}
}
