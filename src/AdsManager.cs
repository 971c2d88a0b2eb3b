using UnityEngine;
using System;

public static class AdsManager {

	public static bool 	isStarted;
	public static bool 	noAdsPurchased;

	//Ad Listeners
	private static Heyzap.HZInterstitialAd.AdDisplayListener adListener;

	public static void Start() {
		try {
			noAdsPurchased = GameData.GetNoAds();
			//Set up Heyzap ad
			if(!isStarted && Application.internetReachability != NetworkReachability.NotReachable) {
				//Start Heyzap api
				Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);

				//Start the ad manager
				isStarted = true;

				//Set up a interstitial ad listener
				adListener = delegate(string adState, string adTag) {
					AdListener(adState, adTag);
				};
				Heyzap.HZInterstitialAd.SetDisplayListener(adListener);

				//Pre-Fetch ads
				Fetch();
			}
		} catch(Exception e) {
			Debug.Log("fail start ads : " + e);
		}
	}

	//Function that game will listen to for changes in add state
	static void AdListener(string adState, string adTag) {
		// Music is paused while an ad shows and resumed on hide or failure, followed by a new
		// fetch.
		if (adState.Equals("show") || adState.Equals("audio_starting")) {
			//Ad starting, pause any audio playing. ex: Starting to play a video ad
			MusicSoundManager.instance.Pause ();
			if (PlayerSoundManager.instance != null) {
				PlayerSoundManager.instance.Pause ();
			}
		} else if (adState.Equals("hide") || adState.Equals("audio_finished") || adState.Equals("failed")) {
			//Ad finished.  Resume any audio paused.  ex: Video ad finished
			MusicSoundManager.instance.Play ();
			if (PlayerSoundManager.instance != null) {
				PlayerSoundManager.instance.Play ();
			}
			Fetch();
		}
	}
	
	/// <summary>
	/// No effect until Start has succeeded and while offline; errors are only logged.
	/// </summary>
	public static void Fetch() {
		//Get an ad ready to be shown
		try {
			if(isStarted && Application.internetReachability != NetworkReachability.NotReachable) {
				Heyzap.HZInterstitialAd.Fetch();
			}
		} catch(Exception e) {
			Debug.Log("fail fetch ads : " + e);
		}
	}

	public static void FetchIncentivizedAd() {
		//Get an ad ready to be shown
		try {
			if(isStarted && Application.internetReachability != NetworkReachability.NotReachable) {
				Heyzap.HZIncentivizedAd.Fetch();
			}
		} catch(Exception e) {
			Debug.Log("fail fetch Incentivized Ad: " + e);
		}
	}
	
	public static void ShowInterstitialAd() {
		//Show an interstitial ad
		try {
			//Check if ads are available, if so, show it
			if(isStarted && !noAdsPurchased && Application.internetReachability != NetworkReachability.NotReachable 
			   && Heyzap.HZInterstitialAd.IsAvailable()) {
				//Show ad
				Heyzap.HZInterstitialAd.Show();
				//Fetch next interstitial
				Fetch();
			}
		} catch(Exception e) {
			Debug.Log("fail show intarstitial ad : " + e);
		}
	}

	public static void ShowIncentivizedAd() {
		//Show an incentivized ad
		try {
			//Check if we have internet
			if(isStarted && Application.internetReachability != NetworkReachability.NotReachable 
			   && Heyzap.HZIncentivizedAd.IsAvailable()) {
				//Show ad
				Heyzap.HZIncentivizedAd.Show();
				// Audio is paused here directly, but this code has no matching resume for
				// incentivized ads.
				MusicSoundManager.instance.Pause ();
				if (PlayerSoundManager.instance != null) {
					PlayerSoundManager.instance.Pause ();
				}
			}
		} catch(Exception e) {
			Debug.Log("fail show Incentivized ad : " + e);
		}
	}

	/// <summary>
	/// Calls the SDK without the isStarted or try guard used by the other methods.
	/// </summary>
	public static bool IsInterstitialAdAvailable() {
		return Heyzap.HZInterstitialAd.IsAvailable();
	}
}
