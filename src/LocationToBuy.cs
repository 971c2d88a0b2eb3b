/*
 * Drives one location entry of a scene-select screen: it shows the player's cash and the scene
 * price, spends cash to unlock the scene and loads the scene once it is unlocked. Cash labels stay
 * in step through two static events, each subscribed only while enabled: this class's own
 * UpdateCashDel, raised after a purchase, and MoreCashDialog's, raised after an ad reward. When
 * cash is short, the shortfall goes to MoreCashDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LocationToBuy : MonoBehaviour {

	public string sceneName;
	public int scenePrice;
	public bool sceneUnlocked;
	public Button btnGoToScene;

	public GameObject objLock;

	public Text textPrice;
	public Text textCurrentCash;

	public GameObject loadingPanel;

	private int currentCash;

	void OnEnable(){
		UpdateCashDel += UpdateCash;
		MoreCashDialog.UpdateCashDel += UpdateCash;
	}

	void OnDisable(){
		UpdateCashDel -= UpdateCash;
		MoreCashDialog.UpdateCashDel -= UpdateCash;
	}

	void Start(){

		UpdateCash ();

		if (!sceneUnlocked) {
			btnGoToScene.interactable = false;
			sceneUnlocked = GameData.GetLocationUnloked (sceneName);
			textPrice.text = scenePrice.ToString ("n0");
		}
			
		if (sceneUnlocked && objLock != null) {			
			objLock.SetActive (false);
			btnGoToScene.interactable = true;
		}

	}

	public void UnlockScene(){

		currentCash = GameData.GetCash ();

		// The stored balance is reread here. Example: 12,000 cash against a 10,000 price leaves
		// 2,000, while 8,000 cash opens the dialog asking for 2,000.
		if (currentCash >= scenePrice) {

			//save current scene as unlocked
			GameData.SetLocationUnloked(sceneName);
			sceneUnlocked = true;

			//remove money
			currentCash -= scenePrice;
			GameData.SetCash (currentCash);

			// Refreshes the cash label of every enabled LocationToBuy, including this one.
			UpdateCashDel();

			//update ui
			objLock.SetActive(false);
			btnGoToScene.interactable = true;

			//analytics
			AnalyticsIntegration.instance.EventLocationPurchased(sceneName);

		} else {
			//show dialog need more cash
			int cashNeeded = scenePrice - currentCash;
			MoreCashDialog.instance.OpenDialog(cashNeeded);
		}
	}

	public void GoToScene(){
		if (sceneUnlocked) {
			
			loadingPanel.SetActive (true);

			SceneManager.LoadScene (sceneName);

		}
	}

	public delegate void DelegateUpdateCash();
	public static event DelegateUpdateCash UpdateCashDel;


	void UpdateCash(){		
		currentCash = GameData.GetCash ();
		textCurrentCash.text = currentCash.ToString ("n0");
	}
}
