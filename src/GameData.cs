/*
 * Stores player progress and settings in Unity PlayerPrefs, one key per value, through static
 * getter and setter pairs. Each getter supplies a default when its key is missing, so a fresh
 * install reads as sound and music on at half volume, tilt controls, zero cash and nothing
 * unlocked. Booleans are stored as 1 or 0, and any other stored int reads as false. Nothing here
 * calls PlayerPrefs.Save.
 */
using UnityEngine;
using System;
using System.Globalization;

public static class GameData {

	// Money
	public static void SetCash (int cash)
	{
		PlayerPrefs.SetInt("CASH", cash);
	}
	
	public static int GetCash ()
	{
		return PlayerPrefs.GetInt("CASH", 0);
	}

	/********** SCORE **********/

	// Best distance
	public static void SetBestDistance (float distance)
	{
		PlayerPrefs.SetFloat("BESTDISTANCE", distance);
	}
	
	public static float GetBestDistance ()
	{
		return PlayerPrefs.GetFloat("BESTDISTANCE", 0f);
	}

	// Best distance today
	public static void SetBestDistanceToday (float distance)
	{
		PlayerPrefs.SetFloat("BESTDISTANCETODAY", distance);
	}
	
	public static float GetBestDistanceToday ()
	{
		return PlayerPrefs.GetFloat("BESTDISTANCETODAY", 0f);
	}

	// Ads cool down
	public static void SetAdsCooldown (float time)
	{
		// A negative remaining time is stored as 0; a missing key and ResetAdsCooldown both give
		// 60.
		if (time < 0) time = 0;

		PlayerPrefs.SetFloat("ADSCOOLDOWN", time);
	}
	
	public static float GetAdsCooldown ()
	{
		return PlayerPrefs.GetFloat("ADSCOOLDOWN", 60f);
	}
	
	public static void ResetAdsCooldown ()
	{
		PlayerPrefs.SetFloat("ADSCOOLDOWN", 60f);
	}

	/********** SOUND **********/

	public static bool GetSound ()
	{
		// Only a stored 1 counts as on, so a corrupted value turns sound off rather than on.
		int enabled = PlayerPrefs.GetInt("SOUND", 1); // sound on by default
		return (enabled == 1) ? true : false;
	}
	
	public static void SetSound (bool enabled)
	{
		int value = (enabled == true) ? 1 : 0;
		PlayerPrefs.SetInt("SOUND", value);
	}

	/********** SOUND VOLUME **********/

	public static float GetSoundVolume ()
	{
		return PlayerPrefs.GetFloat ("SOUND_VOLUME", 0.5f);
	}
	
	public static void SetSoundVolume (float volume)
	{
		PlayerPrefs.SetFloat ("SOUND_VOLUME", volume);
	}

	/********** MUSIC **********/

	public static bool GetMusic ()
	{
		int enabled = PlayerPrefs.GetInt("MUSIC", 1); // music on by default
		return (enabled == 1) ? true : false;
	}
	
	public static void SetMusic (bool enabled)
	{
		int value = (enabled == true) ? 1 : 0;
		PlayerPrefs.SetInt("MUSIC", value);
	}

	/********** MUSIC VOLUME **********/

	public static float GetMusicVolume ()
	{
		return PlayerPrefs.GetFloat ("MUSIC_VOLUME", 0.5f);
	}

	public static void SetMusicVolume (float volume)
	{
		PlayerPrefs.SetFloat ("MUSIC_VOLUME", volume);
	}

	/********** NOTIFICATIONS **********/

	public static bool GetNotifications ()
	{
		int enabled = PlayerPrefs.GetInt("NOTIFICAITONS_ENABLED", 1); // on by default
		return (enabled == 1) ? true : false;
	}
	
	public static void SetNotifications (bool enabled)
	{
		int value = (enabled == true) ? 1 : 0;
		PlayerPrefs.SetInt("NOTIFICAITONS_ENABLED", value);
	}

	/********** GAME SERVICES (Google Play Games/Game Center) **********/

	public static bool GetGameServicesAuthenticate ()
	{
		int enabled = PlayerPrefs.GetInt("GAMESERVICESAUTHENTICATE", 1); // on by default
		return (enabled == 1) ? true : false;
	}
	
	public static void SetGameServicesAuthenticate (bool enabled)
	{
		int value = (enabled == true) ? 1 : 0;
		PlayerPrefs.SetInt("GAMESERVICESAUTHENTICATE", value);
	}

	/********** CHARACTER **********/
	
	public static string GetCharacterSelected ()
	{
		// The empty default matches no prefab name, so GameController falls back to its first
		// player prefab.
		return PlayerPrefs.GetString("CHARACTERSELECTED", string.Empty);
	}

	public static void SetCharacterSelected (string characterName)
	{
		PlayerPrefs.SetString("CHARACTERSELECTED", characterName);
	}

	/********** DAYS **********/

	// First time played date
	public static DateTime GetFirstTimePlayed ()
	{
		// The first call on a device writes today's date, so every later call returns that same
		// date. It is stored as midnight of the day, unlike SetLastTimePlayed, which keeps the
		// time of day.
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("FIRSTTIMEPLAYED"))) {
			PlayerPrefs.SetString("FIRSTTIMEPLAYED", DateTime.Today.ToString(CultureInfo.InvariantCulture));
		}
		
		// Dates are written and read back in the invariant culture, so they round-trip whatever
		// the device's language or region.
		DateTime date = DateTime.Parse(PlayerPrefs.GetString("FIRSTTIMEPLAYED", DateTime.Today.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		return date;
	}

	public static void SetFirstTimePlayed ()
	{
		// Overwrites any stored first date without checking.
		PlayerPrefs.SetString("FIRSTTIMEPLAYED", DateTime.Today.ToString(CultureInfo.InvariantCulture));
	}

	// Last time played date
	public static DateTime GetLastTimePlayed ()
	{
		// With no stored value, the date reads as one year before today.
		DateTime date = DateTime.Parse(PlayerPrefs.GetString("LASTTIMEPLAYED", DateTime.Today.AddYears(-1).ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		return date;
	}

	public static void SetLastTimePlayed ()
	{
		PlayerPrefs.SetString("LASTTIMEPLAYED", DateTime.Now.ToString(CultureInfo.InvariantCulture));
	}
	
	// Number times played today
	public static int GetNumPlaysToday ()
	{
		return PlayerPrefs.GetInt("NUMPLAYSTODAY", 0);
	}
	
	public static void SetNumPlaysToday (int numPlays)
	{
		PlayerPrefs.SetInt("NUMPLAYSTODAY", numPlays);
	}

	/********** CONTROLS **********/

	public static void SetControlType (CarControl.ControlType controlType)
	{
		// The enum's integer value is stored, so reordering ControlType members would change what
		// saved values mean.
		PlayerPrefs.SetInt("CONTROL_TYPE", (int)controlType);
	}
	
	public static CarControl.ControlType GetControlType ()
	{
		int controlType = PlayerPrefs.GetInt("CONTROL_TYPE", (int)CarControl.ControlType.Tilt);
		return (CarControl.ControlType)controlType;
	}

	/********** PURCHASES STATUS **********/

	// Location
	public static bool GetLocationUnloked (string locationName)
	{
		// Names are upper-cased invariantly, so names that differ only in letter case share one
		// key; a null name throws before any lookup.
		int purchased = PlayerPrefs.GetInt("LOCATION_" + locationName.ToUpperInvariant(), 0); // by default locked. Unlocked on 1.
		return (purchased == 1) ? true : false;
	}
	
	public static void SetLocationUnloked (string locationName)
	{
		PlayerPrefs.SetInt("LOCATION_" + locationName.ToUpperInvariant(), 1);
	}
	
	// Car
	public static bool GetCarUnloked (string carName)
	{
		int value = PlayerPrefs.GetInt("CAR_" + carName.ToUpperInvariant(), 0); // by default locked. Unlocked on 1.
		return (value == 1) ? true : false;
	}
	
	public static void SetCarUnloked (string carName)
	{
		// Unlocking only ever writes 1; nothing here locks a car again.
		PlayerPrefs.SetInt("CAR_" + carName.ToUpperInvariant(), 1);
	}

	/********** SHOW RATE US **********/

	public static bool GetShowRateUsDialog ()
	{
		int enabled = PlayerPrefs.GetInt("SHOWRATEUSDIALOG", 1); // on by default
		return (enabled == 1) ? true : false;
	}
	
	public static void SetShowRateUsDialog (bool enabled)
	{
		int value = (enabled == true) ? 1 : 0;
		PlayerPrefs.SetInt("SHOWRATEUSDIALOG", value);
	}

	/********** NO ADS **********/

	public static bool GetNoAds ()
	{
		int purchased = PlayerPrefs.GetInt("PURCHASE_NO_ADS", 0); // by default false
		return (purchased == 1) ? true : false;
	}
	
	public static void SetNoAds (bool purchased)
	{
		int value = (purchased == true) ? 1 : 0;
		PlayerPrefs.SetInt("PURCHASE_NO_ADS", value);
	}
}
