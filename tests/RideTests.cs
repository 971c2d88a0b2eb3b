/*
 * Plays rides through the same Do commands and checks bike handling, HUD text, scoring, the
 * traffic pools, the game-over screen and saved counters. Ride and Crash move a test into and out
 * of a run. Bike is the player's bike, and tests set its speed vector directly to force a case.
 * Many checks count frames, so the expected numbers follow from per-frame rates and the number of
 * frames run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using IxdaRen.SwiftShadows;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

public class RideTests : GameTest
{
	[Fact]
	public void RunStartsWithTheChosenBikeCountsDownAndPlays()
	{
		Do("load Title");
		// CrossBike is chosen and Desert is bought with 20000 cash before the ride, so the spawned
		// clone is CrossBike.
		GameData.SetCharacterSelected("CrossBike");
		GameData.SetCash(20000);
		Do("load Locations");
		Do("click LocationDesert.UnlockScene");
		Do("click LocationDesert.GoToScene");

		Assert.Equal("CrossBike(Clone)", Bike.name);
		// A run opens paused with a countdown of 3 and 51 cars in the scene, some of them active.
		// After 100 frames it shows GO! and plays.
		Assert.Equal(GameController.GameState.Paused, GameController.instance.gameState);
		Assert.Equal("3", Text("TextResumeCooldown"));
		Assert.Equal(51, Engine.Objects.Count(o => o.tag == "Car"));
		Assert.True(Engine.Objects.Count(o => o.tag == "Car" && o.activeSelf) > 0);
		Do("frames 100");
		Assert.Equal("GO!", Text("TextResumeCooldown"));
		Assert.Equal(GameController.GameState.Playing, GameController.instance.gameState);
		Assert.Equal("Desert", Analytics.events.Last(e => e.Key == "RunStarted").Value["location"]);
	}

	[Fact]
	public void TouchButtonsSteerAccelerateAndBrakeWithHudAndEngineSound()
	{
		Do("load Title");
		// One settings click switches to Touch controls before the ride, so the touch buttons are
		// shown.
		Do("click Settings.SetControlType");
		Ride();
		Assert.True(Find("ControlTouch").activeSelf);
		Assert.Equal("EngineSlow", PlayerSoundManager.instance.audioSource.clip.name);

		Do("press ButtonUp");
		Do("frames 300");
		Do("release ButtonUp");
		// After 300 frames of throttle, speed passes 35. It is shown in km/h by rounding speed
		// times 3.6, so 36.1 gives 130. Distance is shown in km with two decimals, and the engine
		// clip changes from EngineSlow to EngineFast.
		float fast = Bike.speed.z;
		Assert.True(fast > 35f);
		Assert.Equal(Mathf.RoundToInt(fast * 3.6f) + " km/h", Text("TextSpeed"));
		Assert.Equal((Bike.transform.position.z / 1000f).ToString("F") + " km", Text("TextDistance"));
		Assert.Equal("EngineFast", PlayerSoundManager.instance.audioSource.clip.name);

		Do("press ButtonLeft");
		Do("frames 12");
		Do("release ButtonLeft");
		Assert.InRange(Bike.transform.position.x, -1.1f, -0.8f);

		// Ten frames of braking must cut speed by at least 0.1 per frame, so at least 1.0 below
		// coasting speed, with 0.01 of slack.
		float coasting = Bike.speed.z;
		Do("press ButtonDown");
		Do("frames 10");
		Assert.True(Bike.speed.z <= coasting - 10 * 0.1f + 0.01f);
	}

	[Fact]
	public void TiltSteersAndCrashBarriersBrake()
	{
		Ride();
		// Half tilt moves the bike to about x 2.4 within 30 frames.
		Do("tilt 0.5");
		Do("frames 30");
		Assert.InRange(Bike.transform.position.x, 2.2f, 2.6f);

		Do("tilt 0");
		// At x 7 the bike loses more than 2 speed in 20 frames even at full throttle. Back at x 0
		// it gains speed again.
		Bike.transform.position = new Vector3(7f, 0f, Bike.transform.position.z);
		Do("press ButtonUp");
		float speed = Bike.speed.z;
		Do("frames 20");
		Assert.True(Bike.speed.z < speed - 2f);

		Bike.transform.position = new Vector3(0f, 0f, Bike.transform.position.z);
		speed = Bike.speed.z;
		Do("frames 20");
		Assert.True(Bike.speed.z > speed);
	}

	[Fact]
	public void WheelieOnlyAboveItsSpeed()
	{
		Ride();
		Button wheelie = GameObject.Find("ButtonWheelie").GetComponent<Button>();
		// The wheelie button is held throughout. At speed 20 the button stays disabled and no
		// wheelie starts.
		Do("press ButtonWheelie");
		Bike.speed = new Vector3(0f, 0f, 20f);
		Do("frames 10");
		Assert.False(wheelie.interactable);
		Assert.False(Bike.isWheelieActive);

		// At 30 the button enables, and both the bike and the camera enter wheelie mode. Dropping
		// back to 20 ends the wheelie.
		Bike.speed = new Vector3(0f, 0f, 30f);
		Do("frames 20");
		Assert.True(wheelie.interactable);
		Assert.True(Bike.isWheelieActive);
		Assert.True(Camera.main.GetComponent<FollowTarget>().isWheelie);

		Bike.speed = new Vector3(0f, 0f, 20f);
		Do("frames 10");
		Assert.False(Bike.isWheelieActive);
	}

	[Fact]
	public void TurboPadBoostsUntilItsTimeRunsOut()
	{
		Ride();
		GameObject pad = Find("TurboPad");
		// The pad's parent is activated and placed 10 ahead so the bike reaches it within 30
		// frames.
		pad.transform.parent.gameObject.SetActive(true);
		pad.transform.parent.position = Bike.transform.position + new Vector3(0f, 0f, 10f);
		float speed = Bike.speed.z;
		// Console output is captured only for those 30 frames, so the Turbo sound line can be
		// found in it.
		TextWriter console = Console.Out;
		StringWriter heard = new StringWriter();
		Console.SetOut(heard);
		Do("frames 30");
		Console.SetOut(console);
		Assert.Contains("sound Turbo", heard.ToString());
		float boosted = Bike.speed.z;
		Assert.True(boosted > speed + 5f);
		// The boosted speed must hold exactly for 60 more frames and must have fallen after a
		// further 240.
		Do("frames 60");
		Assert.Equal(boosted, Bike.speed.z);
		Do("frames 240");
		Assert.True(Bike.speed.z < boosted);
	}

	[Fact]
	public void ScoreGrowsWithCloseCallsAtHighSpeedAndUnlocksAchievements()
	{
		// Six hundred frames at full throttle through traffic must give more than 1000 points,
		// show the overtake combo and unlock two achievements.
		Ride();
		Do("press ButtonUp");
		Do("frames 600");
		Assert.True(Number("TextScore") > 1000);
		Assert.True(Find("CloseCallComboPanel").activeSelf);
		Assert.StartsWith("OVERTAKES: ", Text("TextCloseCallCombo"));
		Assert.Contains("CgkIluP2lOAGEAIQBQ", Social.achievements);
		Assert.Contains("CgkIluP2lOAGEAIQCw", Social.achievements);
	}

	[Fact]
	public void CloseCallComboIsCappedAndNeedsHighSpeed()
	{
		Ride();
		// At speed 20 a close call produces no points text.
		Bike.speed = new Vector3(0f, 0f, 20f);
		Do("frames 10");
		ScoreManager.instance.AddCloseCall();
		Assert.Equal(string.Empty, Text("TextCloseCallPoints"));

		// At 40, two calls show +200 and thirty calls show +2500. The combo reads 30 and the score
		// passes 45000.
		Bike.speed = new Vector3(0f, 0f, 40f);
		Do("frames 10");
		ScoreManager.instance.AddCloseCall();
		ScoreManager.instance.AddCloseCall();
		Assert.Equal("+200", Text("TextCloseCallPoints"));
		for (int i = 0; i < 28; i++) ScoreManager.instance.AddCloseCall();
		Assert.Equal("+2500", Text("TextCloseCallPoints"));
		Do("frames 10");
		Assert.Equal("OVERTAKES: 30", Text("TextCloseCallCombo"));
		Assert.True(Number("TextScore") > 45000);
	}

	[Fact]
	public void PassedCarsCountCloseCallsAndReturnToTheirPools()
	{
		Ride();
		Bike.speed = new Vector3(0f, 0f, 40f);
		Do("frames 10");
		GameController game = GameController.instance;
		GameObject car = Car();
		GameObject obstacle = Engine.Objects.First(o => o.tag == "Obstacle");
		obstacle.SetActive(true);
		// The obstacle is activated by hand, so its id, the number after the last underscore of
		// its name, is removed from the inactive list to keep the pool consistent.
		game.obstaclesIdsNoActive.Remove(int.Parse(obstacle.name.Split('_').Last()));
		// The car is placed 2 to the right and the obstacle 5 to the left, both 8 ahead. Passing
		// them scores one +100 close call.
		car.transform.position = Bike.transform.position + new Vector3(2f, 0f, 8f);
		obstacle.transform.position = Bike.transform.position + new Vector3(-5f, 0f, 8f);
		Do("frames 30");
		Assert.Equal("+100", Text("TextCloseCallPoints"));

		// Fifty frames later both are inactive and their ids are back in the pools.
		Do("frames 50");
		Assert.False(car.activeSelf);
		Assert.False(obstacle.activeSelf);
		Assert.Contains(int.Parse(car.name.Split('_').Last()), game.carIdsNoActive);
		Assert.Contains(int.Parse(obstacle.name.Split('_').Last()), game.obstaclesIdsNoActive);

		// A long ride down the middle keeps spawning from the pools
		Do("press ButtonUp");
		// After 2400 frames the run still plays. Active cars plus inactive ids still total 51, so
		// the pool keeps every car.
		Do("frames 2400");
		Assert.Equal(GameController.GameState.Playing, game.gameState);
		Assert.Equal(51, game.carIdsNoActive.Count + Engine.Objects.Count(o => o.tag == "Car" && o.activeSelf));
	}

	[Fact]
	public void CrashShowsRagdollGlassAndGameOverWithCashSavedAndScoresReported()
	{
		Ride();
		// The crash switches the camera to the ragdoll and plays the shake. It shows broken glass
		// and the game-over panel, hides the data panel and stops the engine sound.
		Crash();
		FollowTarget camera = Camera.main.GetComponent<FollowTarget>();
		Assert.True(camera.isRagDoll);
		Assert.True(camera.target.gameObject.activeSelf);
		Assert.True(Camera.main.GetComponent<Animation>().IsPlaying("CameraShake"));
		Assert.True(Find("BrokenGlass").activeSelf);
		Assert.True(Find("GameOverPanel").activeSelf);
		Assert.False(Find("DataPanel").activeSelf);
		Assert.False(PlayerSoundManager.instance.audioSource.isPlaying);
		// Starting cash is 0, so the saved cash equals the shown total. The play counters become
		// 1.
		Assert.Equal(GameData.GetCash(), Number("TextTotalCash"));
		Assert.Equal(Number("TextTotalCash"), Number("TextCurrentCash"));
		Assert.Equal(1, NumPlaysData.instance.numPlays);
		Assert.Equal(1, GameData.GetNumPlaysToday());
		// The distance leaderboard gets z rounded to a whole number, and the high-score
		// leaderboard gets the shown total score.
		Assert.Equal(Mathf.RoundToInt(Bike.transform.position.z), Social.scores["leaderboard_max_distance"]);
		Assert.Equal((long)Number("TextTotalScore"), Social.scores["leaderboard_high_score"]);
		Assert.Equal(Number("TextTotalCash"), Analytics.events.Last().Value["cash"]);
	}

	[Fact]
	public void GameOverCashIsTheSumOfItsParts()
	{
		GameData.SetCash(1000);
		Ride();
		Do("press ButtonUp");
		Do("press ButtonWheelie");
		Do("frames 400");
		Crash();
		// Each cash line is checked against its rate. Distance times 0.2 is rounded, so 1234.6
		// gives 247. Close calls are times 20. High speed is divided by 0.2 and wheelie by 0.1,
		// each within 1 for rounding.
		float distance = Bike.transform.position.z;
		Assert.Equal(Mathf.RoundToInt(distance * 0.2f), Number("TextCashDistance"));
		Assert.Equal(Number("TextTotalCloseCalls") * 20, Number("TextCashCloseCalls"));
		Assert.InRange(Number("TextCashHighSpeed") - float.Parse(Text("TextTotalHighSpeed")) / 0.2f, -1f, 1f);
		Assert.InRange(Number("TextCashWheelie") - float.Parse(Text("TextTotalWheelie")) / 0.1f, -1f, 1f);
		Assert.True(Number("TextCashWheelie") > 0);
		// The four lines add up to the total, which is added to the starting 1000.
		int total = Number("TextCashDistance") + Number("TextCashCloseCalls") + Number("TextCashHighSpeed") + Number("TextCashWheelie");
		Assert.Equal(total, Number("TextTotalCash"));
		Assert.Equal(1000 + total, GameData.GetCash());
	}

	[Fact]
	public void LeavingTheRoadEndsTheRunWithoutRagdoll()
	{
		Ride();
		// Full left tilt for 120 frames takes the bike past x -8. This ends the run with the
		// game-over panel but without the ragdoll camera.
		Do("tilt -1");
		Do("frames 120");
		Assert.Equal(GameController.GameState.GameOver, GameController.instance.gameState);
		Assert.True(Bike.transform.position.x < -8f);
		Assert.True(Find("GameOverPanel").activeSelf);
		Assert.False(Camera.main.GetComponent<FollowTarget>().isRagDoll);
	}

	[Fact]
	public void PauseResumeRestartAndExit()
	{
		Ride();
		Do("click UIManager.ButtonPauseClick");
		Assert.True(Find("PausePanel").activeSelf);
		// While paused, 60 frames leave z unchanged and the engine silent.
		float z = Bike.transform.position.z;
		Do("frames 60");
		Assert.Equal(z, Bike.transform.position.z);
		Assert.False(PlayerSoundManager.instance.audioSource.isPlaying);

		// Resuming restarts the countdown at 3, with the pause button disabled until play returns.
		Do("click UIManager.ButtonResumeClick");
		Assert.False(Find("PausePanel").activeSelf);
		Assert.Equal("3", Text("TextResumeCooldown"));
		Assert.False(Find("ButtonPause").GetComponent<Button>().enabled);
		Do("frames 100");
		Assert.Equal(GameController.GameState.Playing, GameController.instance.gameState);
		Assert.True(Find("ButtonPause").GetComponent<Button>().enabled);
		Assert.True(Bike.transform.position.z > z);

		// Restart reloads Countryside with z back near 0 and the run paused. Exit goes to Title,
		// where no GameController remains.
		Do("click UIManager.ButtonRestartClick");
		Assert.Equal("Countryside", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(0f, Bike.transform.position.z, 1);
		Assert.Equal(GameController.GameState.Paused, GameController.instance.gameState);

		Do("click UIManager.ButtonExitClick");
		Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.True(GameController.instance == null);
	}

	[Fact]
	public void RateUsAfterNewBestDistanceWithTwoPlaysOnTwoDays()
	{
		// The first play is dated yesterday, so this run and the next fall on two different days.
		PlayerPrefs.SetString("FIRSTTIMEPLAYED", DateTime.Today.AddDays(-1).ToString());
		Ride();
		Crash();
		Assert.False(Find("RateUsDialog").activeSelf);

		// After 300 frames the second run goes further and opens the rate-us dialog. No ad beyond
		// the launch one is recorded, even though the cooldown was cleared.
		AdsInit.instance.adsCoolDown = 0;
		Do("click UIManager.ButtonRestartClick");
		Do("frames 300");
		Crash();
		Assert.True(Find("RateUsDialog").activeSelf);
		Assert.Empty(Heyzap.HeyzapAds.shown.Skip(1));

		Do("click UIManager.ButtonMaybeRateUs");
		Assert.False(Find("RateUsDialog").activeSelf);
		Assert.Equal(1, NumPlaysData.instance.numDays);
		// Both Yes, which opens the store, and No turn the saved flag off. Maybe only hides the
		// dialog.
		Do("click UIManager.ButtonYesRateUs");
		Assert.StartsWith("market://details?id=", Application.lastOpenedURL);
		Assert.False(GameData.GetShowRateUsDialog());
		GameData.SetShowRateUsDialog(true);
		Do("click UIManager.ButtonNoRateUs");
		Assert.False(GameData.GetShowRateUsDialog());
	}

	[Fact]
	public void ReminderScheduledAfterTheSecondRunReplacingTheLastOne()
	{
		// No reminder is scheduled after the first run. After the second, exactly one is set about
		// 24 hours ahead.
		Ride();
		Crash();
		Assert.Empty(LocalNotification.scheduled);
		Do("click UIManager.ButtonRestartClick");
		Do("frames 130");
		Crash();
		LocalNotification.Scheduled reminder = Assert.Single(LocalNotification.scheduled);
		Assert.InRange((reminder.when - DateTime.Now).TotalHours, 23.9, 24.1);
		// A third run replaces the reminder rather than adding one.
		Do("click UIManager.ButtonRestartClick");
		Do("frames 130");
		Crash();
		Assert.Single(LocalNotification.scheduled);

		// With notifications off and the list cleared, a later run schedules none.
		GameData.SetNotifications(false);
		LocalNotification.CancelAllNotifications();
		Do("click UIManager.ButtonRestartClick");
		Do("frames 130");
		Crash();
		Assert.Empty(LocalNotification.scheduled);
	}

	[Fact]
	public void NewDayStartsThePlaysAgainAndDaysCountFromTheFirst()
	{
		// Saved dates put the first play three days ago and the last one yesterday, so loading
		// Title starts a new day. Plays today and best distance today reset to 0, and numDays
		// counts 4, from the first day to today inclusive.
		PlayerPrefs.SetString("FIRSTTIMEPLAYED", DateTime.Today.AddDays(-3).ToString());
		PlayerPrefs.SetString("LASTTIMEPLAYED", DateTime.Today.AddDays(-1).ToString());
		GameData.SetNumPlaysToday(5);
		GameData.SetBestDistanceToday(500f);
		Do("load Title");
		Assert.Equal(0, NumPlaysData.instance.numPlays);
		Assert.Equal(4, NumPlaysData.instance.numDays);
		Assert.Equal(0f, GameData.GetBestDistanceToday());

		// A relaunch on the same day keeps the saved count of 5.
		GameData.SetNumPlaysToday(5);
		StartApp();
		Do("load Title");
		Assert.Equal(5, NumPlaysData.instance.numPlays);

		// The phone's region changes after the first day was saved
		CultureInfo culture = CultureInfo.CurrentCulture;
		// ResetNumDays runs under th-TH, whose default calendar is the Thai Buddhist one, and the
		// app is relaunched under en-US. A numDays of 1 shows the saved date is still read as
		// today.
		CultureInfo.CurrentCulture = new CultureInfo("th-TH");
		NumPlaysData.instance.ResetNumDays();
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		StartApp();
		Do("load Title");
		CultureInfo.CurrentCulture = culture;
		Assert.Equal(1, NumPlaysData.instance.numDays);
	}

	[Fact]
	public void TitleRoadRecyclesUnderTheMovingBike()
	{
		Do("load Title");
		Transform bike = GameObject.Find("TitleBike").transform;
		// Over 900 frames the title bike moves 300, a third of a unit per frame, and the camera
		// follows 8 behind.
		Do("frames 900");
		Assert.Equal(300f, bike.position.z, 0);
		Assert.Equal(bike.position.z - 8f, Camera.main.transform.position.z, 1);
		// Only the roads at 200, 300 and 400 stay active, 100 apart around the bike.
		float[] roads = Engine.Objects.Where(o => o.name.StartsWith("Road_") && o.activeSelf).Select(o => o.transform.position.z).OrderBy(z => z).ToArray();
		Assert.Equal(new[] { 200f, 300f, 400f }, roads);
	}

	[Fact]
	public void EffectsGoAfterTheirTimeAndTheMirrorTakesItsCamera()
	{
		Ride();
		// StartSmoke cannot be found once the ride starts, and the speed lines are inactive within
		// 60 frames.
		Assert.True(GameObject.Find("StartSmoke") == null);
		Assert.True(GameObject.Find("SpeedLines") != null);
		Do("frames 60");
		Assert.False(Find("SpeedLines").activeSelf);

		// SetRearMirroBorder gives the second canvas the rear-mirror camera.
		Do("click SecondCameraCanvas.SetRearMirroBorder");
		Assert.Equal("RearMirrorCamera", SecondCameraCanvas.instance.GetComponent<Canvas>().worldCamera.name);
	}

	[Fact]
	public void BoundsCacheAnswersAndKeepsARenderersBounds()
	{
		Ride();
		ColliderToRendererBoundsCache cache = new ColliderToRendererBoundsCache();
		GameObject road = Engine.Objects.First(o => o.name.StartsWith("Road_") && o.activeSelf);
		Collider collider = road.GetComponent<BoxCollider>();
		// A road's renderer bounds come back centred on its z and 100 long.
		Assert.True(cache.GetRendererBoundsFromCollider(collider, out Bounds bounds));
		Assert.Equal(road.transform.position.z, bounds.center.z);
		Assert.Equal(100f, bounds.size.z);

		// After the road moves 1000 ahead, the cache still returns the first bounds. Only after
		// Clear do they follow the road.
		road.transform.position = road.transform.position + new Vector3(0f, 0f, 1000f);
		cache.GetRendererBoundsFromCollider(collider, out Bounds cached);
		Assert.Equal(bounds.center.z, cached.center.z);
		cache.Clear();
		cache.GetRendererBoundsFromCollider(collider, out Bounds fresh);
		Assert.Equal(road.transform.position.z, fresh.center.z);

		// The bike's box collider yields false.
		Assert.False(cache.GetRendererBoundsFromCollider(Bike.GetComponent<BoxCollider>(), out _));
	}
}
