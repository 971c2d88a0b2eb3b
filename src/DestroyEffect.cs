/*
 * Removes its object after time seconds, either by deactivating it or by destroying it.
 */
using UnityEngine;
using System.Collections;

public class DestroyEffect : MonoBehaviour {

	public float time;
	public bool OnlyDeactivate;

	void OnEnable() {
		// OnEnable runs on each activation, so an object that is only deactivated gets a fresh
		// timer when it is enabled again.
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive (){
		while(true){
			yield return new WaitForSeconds(time);
			if(OnlyDeactivate){
				this.gameObject.SetActive(false);
			}else{
				Destroy (this.gameObject);
			}
			break;
		}
	}
	

}
