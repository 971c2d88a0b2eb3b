/*
 * Runs the need-more-cash dialog: it shows the missing amount, pays a fixed reward for a finished
 * rewarded video ad and can switch to the cash shop dialog. Awake publishes a static instance so
 * other scripts can open the dialog. Start registers one ad display listener that credits the
 * reward, restores music and player sound, re-enables the video button and fetches the next ad.
 * The new balance reaches other scripts through the static UpdateCashDel event.
 */
using UnityEngine;
using UnityEngine.UI;
using Heyzap;

public class MoreCashDialog : MonoBehaviour {

	public static MoreCashDialog instance;

	private Heyzap.HZIncentivizedAd.AdDisplayListener incentivizedAdListener;

	public Text textCurrentCash;

	public GameObject objDialog;
	public GameObject objCashShopDialog;

	public GameObject panelNeedsInternet;

	public Text textCashNeeded;
	public Text textCashReward;

	public Button btnWatchVideo;

	private int currentCash;
	/// <summary>
	/// Cash paid for each completed video, also shown on textCashReward.
	/// </summary>
	private int cashReward = 1000;

	public delegate void DelegateUpdateCash();
	public static event DelegateUpdateCash UpdateCashDel;

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {


		btnWatchVideo.interactable = true;

		incentivizedAdListener = (string adState, string adTag) => {
			// Only a completed view pays. Example: 3,500 saved plus 1,000 stores 4,500. Any state
			// other than hide and failed changes nothing, so the button stays disabled.
			if (adState.Equals("incentivized_result_complete")) {

				currentCash = GameData.GetCash();
				currentCash += cashReward;
				GameData.SetCash (currentCash);

				textCurrentCash.text = currentCash.ToString("n0");

				if (UpdateCashDel != null)
					UpdateCashDel();

				MusicSoundManager.instance.Play();
				if(PlayerSoundManager.instance != null)
				PlayerSoundManager.instance.Play();

				btnWatchVideo.interactable = true;

				AdsManager.FetchIncentivizedAd();

			}else if (adState.Equals("hide") || adState.Equals("failed")) {

				MusicSoundManager.instance.Play();
				if(PlayerSoundManager.instance != null)
				PlayerSoundManager.instance.Play();

				btnWatchVideo.interactable = true;

				AdsManager.FetchIncentivizedAd();
			}
		};

		//set incentivized video listener
		Heyzap.HZIncentivizedAd.SetDisplayListener (incentivizedAdListener);
		AdsManager.FetchIncentivizedAd ();


		UpdateCash();

		textCashReward.text = cashReward.ToString ("n0");

	}

	public void ButtonWatchVideo(){
		SoundManager.instance.PlayClipButton();

		objDialog.SetActive(false);

		// Stays disabled until the listener reports an outcome, so the video cannot be started
		// again in the meantime.
		btnWatchVideo.interactable = false;

		AdsManager.ShowIncentivizedAd();

		//analytics
		AnalyticsIntegration.instance.EventGetCashRewardedVideoPushed(true);
	}

	public void ButtonCloseDialog(){
		SoundManager.instance.PlayClipButton();

		objDialog.SetActive (false);
	}

	public void OpenDialog(int cashNeeded){
		textCashNeeded.text = cashNeeded.ToString ("n0");
		objDialog.SetActive (true);
	}

	public void ButtonOpenCashShopDialog(){
		SoundManager.instance.PlayClipButton();

		// The offline notice is reset on each open and shown only when there is no network, and
		// the shop opens either way.
		panelNeedsInternet.SetActive (false);
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			panelNeedsInternet.SetActive (true);
		}

		objCashShopDialog.SetActive (true);
		objDialog.SetActive (false);

	}

	void UpdateCash(){			
		currentCash = GameData.GetCash ();
		textCurrentCash.text = currentCash.ToString ("n0");
	}

}
