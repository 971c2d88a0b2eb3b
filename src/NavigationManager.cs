/*
 * Handles per-scene navigation. Next and Back show the loading panel and load the scene named in
 * the Inspector. Escape, which Android's back button also sends, opens the exit dialog on the
 * title scene and acts as Back on other scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NavigationManager : MonoBehaviour {

	public string sceneToGoBack;
	public string sceneToGoNext;

	public bool isTitleScene;

	public GameObject exitDialog;

	public GameObject loadingPanel;

	// Use this for initialization
	void Start () {
		if (exitDialog != null) {
			exitDialog.SetActive (false);
		}
	}

	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape) && isTitleScene) {			
			exitDialog.SetActive (true);

		}else if (Input.GetKeyDown(KeyCode.Escape)) {
			ButtonBackClick ();
		}
	}

	public void ButtonNextClick(){
		SoundManager.instance.PlayClipButton();

		loadingPanel.SetActive (true);

		SceneManager.LoadScene (sceneToGoNext);
	}

	public void ButtonBackClick(){
		SoundManager.instance.PlayClipButton();

		loadingPanel.SetActive (true);

		SceneManager.LoadScene (sceneToGoBack);

	}

	public void ExitGame(){

		SoundManager.instance.PlayClipButton();

		exitDialog.SetActive (false);

		// Sends the current Android activity to the background through moveTaskToBack instead of
		// quitting the application.
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			jo.Call <bool> ("moveTaskToBack", true);
		}

	}

	public void CloseExitDialog(){

		SoundManager.instance.PlayClipButton();

		exitDialog.SetActive (false);
	}
}
