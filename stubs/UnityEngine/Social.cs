// Stand-in for the sign-in service behind UnityEngine's Social API (Google Play Games on the
// phone) and its sign-out plug-in: a local user that signs in while online and out on request; the
// reported scores and unlocked achievements are kept, and the two "UIs" print them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		internal class LocalUser : ILocalUser
		{
			public bool authenticated { get; internal set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = Application.internetReachability != NetworkReachability.NotReachable;
				Debug.Log(authenticated ? "game services: signed in" : "game services: sign-in failed, no network");
				callback(authenticated);
			}
		}

		internal static readonly LocalUser user = new LocalUser();
		public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public static readonly List<string> achievements = new List<string>();

		public static ILocalUser localUser { get { return user; } }

		/// <summary>A leaderboard keeps the best score reported to it.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!scores.ContainsKey(board) || scores[board] < score) scores[board] = score;
			Debug.Log("game services: score " + score + " reported to " + board);
			callback(true);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (progress >= 100.0 && !achievements.Contains(achievementID))
			{
				achievements.Add(achievementID);
				Debug.Log("game services: achievement unlocked " + achievementID);
			}
			callback(true);
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("game services: leaderboards");
			foreach (KeyValuePair<string, long> score in scores) Debug.Log("  " + score.Key + ": " + score.Value);
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("game services: achievements");
			foreach (string achievement in achievements) Debug.Log("  " + achievement);
		}

		internal static void Reset()
		{
			user.authenticated = false;
			scores.Clear();
			achievements.Clear();
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public void SignOut()
		{
			UnityEngine.Social.user.authenticated = false;
			UnityEngine.Debug.Log("game services: signed out");
		}
	}
}
