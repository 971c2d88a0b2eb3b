using UnityEngine;
using System.Collections;

public class AdsInit : MonoBehaviour {

	public static AdsInit instance;
	
	[HideInInspector]
	public bool
		adShowed;
	[HideInInspector]
	public float
		adsCoolDown = 60;
	
	void Awake () {
		
		//Set the instance
		if(instance != null && instance != this) {
			Destroy(gameObject);
			return;
		} else {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
		
		//Start the Ad Manager
		AdsManager.Start();
		
		//If there is an internet connection, show 1st ad
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			// Launched only when the network is reachable at startup.
			StartCoroutine(ShowFirstAd());
		}
	}
	
	void Update() {
		//Decrease ads cool down
		adsCoolDown -= Time.deltaTime;
	}
	
	IEnumerator ShowFirstAd() {
		// Gives the first ad about 2 seconds to load before giving up.
		float timer = 2;
		//loop until an ad is shown
		while(!adShowed) {
			timer -= Time.deltaTime;
			//If an ad is available, show it and stop looping
			if(AdsManager.IsInterstitialAdAvailable()) {
				AdsManager.ShowInterstitialAd();
				adShowed = true;
				yield return 0;
			} else {
				//Stop looping after a small timer
				if(timer <= 0) {
					adShowed = true;
					yield return 0;
				}
				// Polls every 0.1 s; deltaTime is subtracted per poll, so the real wait exceeds 2
				// s.
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
	
	//Reset ads cooldown
	public void ResetAdsCoolDown() {
		GameData.ResetAdsCooldown();
		adsCoolDown = GameData.GetAdsCooldown();
	}
}
