/*
 * Shows an interstitial ad on scene start once the shared cooldown has expired.
 */
using UnityEngine;

public class AdsTitle : MonoBehaviour {

	void Start () {
		if(AdsInit.instance.adsCoolDown <= 0) {
			AdsInit.instance.ResetAdsCoolDown();
			AdsManager.ShowInterstitialAd();
		}
	}
}
