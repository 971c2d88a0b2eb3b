/*
 * Hides the restore-purchases button at start, and on a button press plays a click sound and
 * closes the cash shop dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashShop : MonoBehaviour {

	public GameObject objCashShopDialog;
	public GameObject buttonRestorePurchases;

	// Use this for initialization
	void Start () {
		
		buttonRestorePurchases.SetActive (false);
	}

	public void ButtonCloseDialog(){

		SoundManager.instance.PlayClipButton();

		objCashShopDialog.SetActive (false);
	}
}
