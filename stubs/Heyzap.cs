// Stand-in for the Heyzap ads SDK: Fetch makes an ad available; Show reports "show" at once and
// closes the ad at the next frame, reporting "incentivized_result_complete" (rewarded ads) then
// "hide". Nothing is displayed: each ad shown is kept and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static readonly List<string> shown = new List<string>();

		public static void Start(string publisherId, int options)
		{
			Debug.Log("ads: started");
		}

		internal static void Reset()
		{
			shown.Clear();
			HZInterstitialAd.unit = new AdUnit("interstitial", false);
			HZIncentivizedAd.unit = new AdUnit("rewarded video", true);
		}
	}

	internal class AdUnit
	{
		readonly string kind;
		readonly bool incentivized;
		internal Action<string, string> listener = (state, tag) => { };
		internal bool available;

		internal AdUnit(string kind, bool incentivized)
		{
			this.kind = kind;
			this.incentivized = incentivized;
		}

		internal void Show()
		{
			if (!available) return;
			available = false;
			HeyzapAds.shown.Add(kind);
			Debug.Log("ads: " + kind + " shown");
			Action<string, string> shownTo = listener;
			shownTo("show", "");
			Engine.NextFrame(() =>
			{
				Debug.Log("ads: " + kind + " closed");
				if (incentivized) shownTo("incentivized_result_complete", "");
				shownTo("hide", "");
			});
		}
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		internal static AdUnit unit = new AdUnit("interstitial", false);

		public static void SetDisplayListener(AdDisplayListener listener) { unit.listener = (state, tag) => listener(state, tag); }
		/// <summary>
		/// Fetch makes an ad available at once and hide follows Show a frame later with nothing
		/// displayed, unlike the Heyzap SDK, which loads ads over the network and hides one when
		/// the player closes it.
		/// </summary>
		public static void Fetch() { unit.available = true; }
		public static bool IsAvailable() { return unit.available; }
		public static void Show() { unit.Show(); }
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		internal static AdUnit unit = new AdUnit("rewarded video", true);

		public static void SetDisplayListener(AdDisplayListener listener) { unit.listener = (state, tag) => listener(state, tag); }
		public static void Fetch() { unit.available = true; }
		public static bool IsAvailable() { return unit.available; }
		public static void Show() { unit.Show(); }
	}
}
