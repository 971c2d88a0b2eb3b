/*
 * Plays the player's engine loop and turbo sound. CarControl picks a speed band every tenth frame,
 * and the matching Update method sets the pitch and clip. Saved volume and mute are applied in
 * Start.
 */
using UnityEngine;

public class PlayerSoundManager : MonoBehaviour {

	public static PlayerSoundManager instance;

	[HideInInspector]
	public AudioSource audioSource;
	public AudioClip clipEngineSlow;
	public AudioClip clipEngineMedium;
	public AudioClip clipEngingeFast;
	public AudioClip clipTurbo;

	// sound pitch values
	public float lowSoundPitch = 1f;
	public float normalSoundPitch = 1f;
	public float highSoundPitch = 1f;

	private bool soundEnabled;

	void Awake()
	{
		instance = this;

		audioSource = gameObject.GetComponent<AudioSource>();
		// With the medium clip already set, Start's UpdateToMediumSpeed finds it unchanged and
		// does not restart it.
		audioSource.clip = clipEngineMedium;
	}

	void Start()
	{
		soundEnabled = GameData.GetSound();
		
		float volume = GameData.GetSoundVolume();
		audioSource.volume = volume;
		
		if (false == soundEnabled)
			audioSource.mute = true;

		UpdateToMediumSpeed();
		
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

	public void UpdateToLowSpeed()
	{
		if (audioSource.pitch != lowSoundPitch)
			audioSource.pitch = lowSoundPitch;

		// The clip is swapped and restarted only when it differs, so repeated calls keep the loop
		// running; a missing clip leaves the current one playing.
		if (clipEngineSlow != null && audioSource.clip != clipEngineSlow)
		{
			audioSource.clip = clipEngineSlow;
			audioSource.Play();
		}
	}

	public void UpdateToMediumSpeed()
	{
		if (audioSource.pitch != normalSoundPitch)
			audioSource.pitch = normalSoundPitch;
		
		if (clipEngineMedium != null && audioSource.clip != clipEngineMedium)
		{
			audioSource.clip = clipEngineMedium;
			audioSource.Play();
		}
	}

	public void UpdateToHighSpeed()
	{
		if (audioSource.pitch != highSoundPitch)
			audioSource.pitch = highSoundPitch;
		
		if (clipEngingeFast != null && audioSource.clip != clipEngingeFast)
		{
			audioSource.clip = clipEngingeFast;
			audioSource.Play();
		}
	}

	public void PlayClipTurbo()
	{
		PlayClip(clipTurbo);
	}

	/// <summary>
	/// PlayClipAtPoint plays through a temporary source, so this source's mute does not reach it;
	/// the soundEnabled check does that job.
	/// </summary>
	private void PlayClip(AudioClip clip)
	{
		if (false == soundEnabled) return;

		if (clip != null)
		   AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, audioSource.volume);
	}
}
