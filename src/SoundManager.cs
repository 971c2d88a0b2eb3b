/*
 * Plays one-shot sound effects from one object that persists across scenes. Later copies of the
 * object are destroyed. The sound setting and volume are read from GameData once, in Start.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	//Clips
	public AudioClip clipButton;
	public AudioClip clipCrash;
	public AudioClip clipChaserAttack;

	//Local
	[HideInInspector]
	public bool soundEnabled;
	[HideInInspector]
	public AudioSource audioSource;

	void Awake ()
	{
		if (instance != null && instance != this) {
			Destroy (this.gameObject);
			return;
		} else {
			instance = this;
		}
		DontDestroyOnLoad (this.gameObject);
		audioSource = gameObject.GetComponent<AudioSource> ();
	}

	void Start ()
	{
		soundEnabled = GameData.GetSound ();
		float soundVolume = GameData.GetSoundVolume ();
		audioSource.volume = soundVolume;
	}

	public void PlayClipButton ()
	{
		PlayClip (clipButton);
	}

	public void PlayClipCrash ()
	{
		PlayClip (clipCrash);
	}
	
	public void PlayClipChaserAttack ()
	{
		PlayClip (clipChaserAttack);
	}

	void PlayClip (AudioClip clip)
	{
		// PlayClipAtPoint creates a temporary source at the main camera, which must exist, and it
		// reuses this source's volume. Null clips are skipped.
		if (soundEnabled && clip != null)
			AudioSource.PlayClipAtPoint (clip, Camera.main.transform.position, audioSource.volume);
	}
}
