/*
 * Runs the settings screen. Start loads the saved sound, music and control preferences into the
 * toggles, sliders and label, and applies the audio settings to the sound and music managers. Each
 * handler then saves a change to GameData and applies it at once. The class also swaps among the
 * main canvas, the settings canvas and the info panel, toggles game-service sign-in, and opens
 * leaderboards and achievements. ExecuteInEditMode makes the Unity callbacks run in the editor
 * too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]

public class Settings : MonoBehaviour {

	public static Settings instance;

	public GameObject uiCanvas;
	public GameObject settingsCanvas;

	//SOUND
	private bool soundEnabled;
	/// <summary>
	/// Cached copies of the saved values, which the handlers keep in step with GameData.
	/// </summary>
	private float soundVolume;
	public Toggle toogleSound;
	public Slider sliderSound;

	//MUSIC
	private bool musicEnabled;
	private float musicVolume;
	public Toggle toogleMusic;
	public Slider sliderMusic;

	//CONTROL
	private CarControl.ControlType controlType;
	public Text labelControl;

	private string textSignIn = "SIGN-IN";
	private string textSignOut = "SIGN-OUT";
	public Text txtGoogleSignIn;
	public GameObject btnSignIn;

	public GameObject objInApps;

	public GameObject objInfo;

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
					
		uiCanvas.SetActive (true);
		settingsCanvas.SetActive (false);

		//Sound
		soundEnabled = GameData.GetSound ();
		// Assigning isOn and value raises the controls' onValueChanged events, just as user input
		// would.
		toogleSound.isOn = soundEnabled;
		soundVolume = GameData.GetSoundVolume ();
		sliderSound.value = soundVolume;

		// The null checks let Start finish without a manager instance, but the handlers below use
		// the instances without checks.
		if (SoundManager.instance != null) {
			SoundManager.instance.soundEnabled = soundEnabled;
			SoundManager.instance.audioSource.mute = !soundEnabled;
			SoundManager.instance.audioSource.volume = soundVolume;
		}

		//Music		
		musicEnabled = GameData.GetMusic ();
		toogleMusic.isOn = musicEnabled;
		musicVolume = GameData.GetMusicVolume ();
		sliderMusic.value = musicVolume;

		if (MusicSoundManager.instance != null) {
			MusicSoundManager.instance.musicEnabled = musicEnabled;
			MusicSoundManager.instance.audioSource.mute = !musicEnabled;
			MusicSoundManager.instance.audioSource.volume = musicVolume;
		}

		//Control
		controlType = GameData.GetControlType();

		labelControl.text = controlType.ToString ();

		btnSignIn.SetActive (true);

		SetGoogleAuthenticatedStatus ();

		objInApps.SetActive (false);


	}

	public void ButtonCloseClick(){
		
		SoundManager.instance.PlayClipButton ();

		uiCanvas.SetActive (true);
		settingsCanvas.SetActive (false);
	}

	public void ButtonSettingsClick(){
		SoundManager.instance.PlayClipButton ();

		settingsCanvas.SetActive (true);
		uiCanvas.SetActive (false);


		SetGoogleAuthenticatedStatus();

	}

	public void ButtonSignInClick(){	

		SoundManager.instance.PlayClipButton ();

		// Signs out when authenticated and otherwise signs in. The label changes only when
		// SetGoogleAuthenticatedStatus runs, for example when settings are opened.
		if (Social.localUser.authenticated) {
			GameServicesManager.SignOut ();
		} else {
			GameServicesManager.SignIn ();
		}

	}

	public void ButtonLeaderboardClick(){
		SoundManager.instance.PlayClipButton ();

		GameServicesManager.ShowLeaderboardUI ();
	}

	public void ButtonAchievementsClick(){
		SoundManager.instance.PlayClipButton ();

		GameServicesManager.ShowAchievementsUI ();
	}

	public void ButtonRestoreClick(){		
		// Saves the control type held in memory again, without a click sound.
		GameData.SetControlType(controlType);
	}

	public void ButtonInfoClick(){
		SoundManager.instance.PlayClipButton ();

		uiCanvas.SetActive (false);
		objInfo.SetActive (true);
	}

	public void ButtonCloseInfoClick(){
		SoundManager.instance.PlayClipButton ();

		uiCanvas.SetActive (true);
		objInfo.SetActive (false);
	}

	public void SetSoundStatus(){

		if (toogleSound.isOn) {
			soundEnabled = true;
		} else {
			soundEnabled = false;
		}

		GameData.SetSound (soundEnabled);

		SoundManager.instance.soundEnabled = soundEnabled;
		SoundManager.instance.audioSource.mute = !soundEnabled;

		// Here the click comes after the mute change, whereas SetMusicStatus plays it first.
		SoundManager.instance.PlayClipButton();
	}

	public void SetSoundVolume(){
		soundVolume = sliderSound.value;
		GameData.SetSoundVolume (soundVolume);
		// The slider value goes straight to AudioSource.volume, which Unity keeps within 0 to 1.
		SoundManager.instance.audioSource.volume = soundVolume;
	}

	public void SetMusicStatus (){

		SoundManager.instance.PlayClipButton();

		if (toogleMusic.isOn) {
			musicEnabled = true;

		} else {
			musicEnabled = false;

		}
		GameData.SetMusic (musicEnabled);

		MusicSoundManager.instance.musicEnabled = musicEnabled;
		MusicSoundManager.instance.audioSource.mute = !musicEnabled;
	}

	public void SetMusicVolume(){
		musicVolume = sliderMusic.value;
		GameData.SetMusicVolume (musicVolume);

		MusicSoundManager.instance.audioSource.volume = musicVolume;
	}

	public void SetGoogleAuthenticatedStatus(){
		if (Social.localUser.authenticated) {		
			
			txtGoogleSignIn.text = textSignOut;

		} else {
			txtGoogleSignIn.text = textSignIn;
		}

	}

	public void SetControlType(){
		SoundManager.instance.PlayClipButton ();

		// Tilt becomes Touch and Touch becomes Tilt. Any other value is saved and shown unchanged.
		if (controlType == CarControl.ControlType.Tilt) {
			controlType = CarControl.ControlType.Touch;
		} else if (controlType == CarControl.ControlType.Touch) {
			controlType = CarControl.ControlType.Tilt;
		}

		GameData.SetControlType (controlType);

		labelControl.text = controlType.ToString ();
	}
}
