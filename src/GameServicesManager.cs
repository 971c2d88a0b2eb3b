/*
 * Connects the game to leaderboards and achievements through UnityEngine's Social API and keeps
 * the player's sign-in choice in GameData. SignIn stores whether authentication succeeded and
 * SignOut stores false, and both then ask the Settings screen, when one exists, to redraw its
 * sign-in status. Start reads that stored flag, so a failed or refused sign-in also stops
 * automatic sign-in on later Start calls. Float scores are rounded to whole numbers before going
 * to a leaderboard.
 */
using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Leaderboards and achievements through UnityEngine's Social API (Google Play Games).
/// Signs in at start only while the player has not signed out; reports only when signed in.
/// </summary>
public static class GameServicesManager {

	private const string leaderboardHighScore = "leaderboard_high_score";
	private const string leaderboardMaxDistance = "leaderboard_max_distance";
	private const string leaderboardMaxOvertakes = "leaderboard_max_overtakes";
	private const string leaderboardLongestWheelie = "leaderboard_longest_wheelie";

	public static void Start()
	{
		if (GameData.GetGameServicesAuthenticate())
			SignIn();
	}

	public static void SignIn()
	{
		Social.localUser.Authenticate((bool success) => {
			GameData.SetGameServicesAuthenticate(success);
			UpdateSettings();
		});
	}

	public static void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
		GameData.SetGameServicesAuthenticate(false);
		UpdateSettings();
	}

	static void UpdateSettings()
	{
		if (Settings.instance != null)
			Settings.instance.SetGoogleAuthenticatedStatus();
	}

	public static void ShowLeaderboardUI()
	{
		if (Social.localUser.authenticated)
			Social.ShowLeaderboardUI();
	}

	public static void ShowAchievementsUI()
	{
		if (Social.localUser.authenticated)
			Social.ShowAchievementsUI();
	}

	public static void ReportHighScore(float score)
	{
		// Mathf.RoundToInt rounds halves to even, so 2.5 reports as 2.
		ReportScore(Mathf.RoundToInt(score), leaderboardHighScore);
	}

	// in meters
	public static void ReportMaxDistance(float distance)
	{
		ReportScore(Mathf.RoundToInt(distance), leaderboardMaxDistance);
	}

	public static void ReportMaxOvertakes(int overtakes)
	{
		ReportScore(overtakes, leaderboardMaxOvertakes);
	}

	// Seconds, reported in milliseconds as time leaderboards take them
	public static void ReportLongestWheelie(float time)
	{
		ReportScore(Mathf.RoundToInt(time * 1000f), leaderboardLongestWheelie);
	}

	public static void UnlockAchievement(string achievementId)
	{
		if (Social.localUser.authenticated)
			Social.ReportProgress(achievementId, 100.0, (bool success) => { });
	}

	static void ReportScore(long score, string leaderboardId)
	{
		if (Social.localUser.authenticated)
			Social.ReportScore(score, leaderboardId, (bool success) => { });
	}
}
