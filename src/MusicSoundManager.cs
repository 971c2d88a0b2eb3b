/*
 * Keeps a single music source alive across scene loads: any later copy destroys itself in Awake.
 * The surviving copy applies the saved volume and mute flag in Start, then plays.
 */
using UnityEngine;

public class MusicSoundManager : MonoBehaviour {

	public static MusicSoundManager instance;

	[HideInInspector]
	public bool musicEnabled;

	[HideInInspector]
	public AudioSource audioSource;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}

		audioSource = GetComponent<AudioSource>();
	}

	void Start()
	{
		musicEnabled = GameData.GetMusic();
		
		float volume = GameData.GetMusicVolume();
		audioSource.volume = volume;
		
		// Muting instead of skipping Play lets Play and Pause work the same either way.
		if (false == musicEnabled)
			audioSource.mute = true;

		Play();
	}

	public void Play()
	{
		audioSource.Play();
	}

	public void Pause()
	{
		audioSource.Pause();
	}
}
