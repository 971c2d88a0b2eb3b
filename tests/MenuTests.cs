/*
 * Drives the menu scenes through text commands passed to Do, then checks live objects, saved game
 * data, and the collections that record social, ad, analytics and purchase calls. Each test loads
 * Title first, because later steps click objects that exist only once a scene is loaded. StartApp
 * splits a test into two launches, so anything asserted after it must have come back from saved
 * data. Counts in HeyzapAds.shown, Social.scores and Analytics.events depend on the exact order of
 * steps before them.
 */
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Sound is switched off at volume 0.3 and music off at 0.2, and both managers must mute at
	/// once rather than on the next launch.
	/// </summary>
	[Fact]
	public void SettingsAreSavedAppliedAndKeptAfterARestart()
	{
		Do("load Title");
		Do("click Settings.ButtonSettingsClick");
		Do("toggle ToggleSound off");
		Do("slide SliderSound 0.3");
		Do("toggle ToggleMusic off");
		Do("slide SliderMusic 0.2");
		Assert.True(SoundManager.instance.audioSource.mute);
		Assert.True(MusicSoundManager.instance.audioSource.mute);
		Assert.Equal(0.2f, MusicSoundManager.instance.audioSource.volume);

		// After the relaunch the settings panel starts closed, so ToggleSound cannot be found
		// until the settings button is clicked. The toggles, slider and audio sources must then
		// show the values chosen before.
		StartApp();
		Do("load Title");
		Assert.False(GameObject.Find("ToggleSound") != null);
		Do("click Settings.ButtonSettingsClick");
		Assert.False(GameObject.Find("ToggleSound").GetComponent<Toggle>().isOn);
		Assert.False(GameObject.Find("ToggleMusic").GetComponent<Toggle>().isOn);
		Assert.Equal(0.3f, GameObject.Find("SliderSound").GetComponent<Slider>().value);
		Assert.True(MusicSoundManager.instance.audioSource.mute);
		Assert.Equal(0.3f, SoundManager.instance.audioSource.volume);

		// Turning music back on after the relaunch must unmute straight away.
		Do("toggle ToggleMusic on");
		Assert.False(MusicSoundManager.instance.audioSource.mute);
	}

	/// <summary>
	/// Control type starts at Tilt, and each click flips it, keeping the label and the saved value
	/// in step. Two clicks bring it back to Tilt.
	/// </summary>
	[Fact]
	public void ControlTypeTogglesBothWaysAndInfoPanelOpens()
	{
		Do("load Title");
		Do("click Settings.ButtonSettingsClick");
		Assert.Equal("Tilt", Text("LabelControl"));
		Do("click Settings.SetControlType");
		Assert.Equal("Touch", Text("LabelControl"));
		Assert.Equal(CarControl.ControlType.Touch, GameData.GetControlType());
		Do("click Settings.SetControlType");
		Assert.Equal(CarControl.ControlType.Tilt, GameData.GetControlType());

		// The settings panel is closed before the info panel is opened. While info is shown it
		// replaces the main menu.
		Do("click Settings.ButtonCloseClick");
		Do("click Settings.ButtonInfoClick");
		Assert.True(Find("InfoPanel").activeSelf);
		Assert.False(Find("MainMenu").activeSelf);
		Do("click Settings.ButtonCloseInfoClick");
		Assert.False(Find("InfoPanel").activeSelf);
	}

	/// <summary>
	/// Sign-in happens at launch. The sign-in button then signs out and relabels itself SIGN-IN.
	/// </summary>
	[Fact]
	public void GameServicesSignInAtLaunchOutAndInAndReportOnlyWhenSignedIn()
	{
		Do("load Title");
		Assert.True(Social.localUser.authenticated);
		Do("click Settings.ButtonSettingsClick");
		Do("click Settings.ButtonSignInClick");
		Assert.False(Social.localUser.authenticated);
		Assert.Equal("SIGN-IN", Text("TextSignIn"));

		// The signed-out choice must last through a relaunch, and a crash while signed out reports
		// no scores and no achievements.
		StartApp();
		Do("load Title");
		Assert.False(Social.localUser.authenticated);
		Do("load Countryside");
		Do("frames 300");
		Crash();
		Assert.Empty(Social.scores);
		Assert.Empty(Social.achievements);

		// Signing back in relabels the button SIGN-OUT and saves the flag. The next crash, after
		// 300 frames at full throttle, reports four leaderboard scores.
		Do("click UIManager.ButtonExitClick");
		Do("click Settings.ButtonSettingsClick");
		Do("click Settings.ButtonSignInClick");
		Assert.Equal("SIGN-OUT", Text("TextSignIn"));
		Assert.True(GameData.GetGameServicesAuthenticate());
		Do("load Countryside");
		Do("press ButtonUp");
		Do("frames 300");
		Crash();
		Assert.Equal(4, Social.scores.Count);
		Assert.NotEmpty(Social.achievements);
	}

	[Fact]
	public void AdsAtLaunchAfterTheCooldownAndNeverAfterNoAds()
	{
		// An interstitial is recorded as soon as Title loads, and music is expected to play one
		// frame later.
		Do("load Title");
		Assert.Equal(new[] { "interstitial" }, HeyzapAds.shown);
		Do("frames 1");
		Assert.True(MusicSoundManager.instance.audioSource.isPlaying);

		// Before the cooldown: none at game over, none on the title
		Ride();
		Crash();
		Do("click UIManager.ButtonExitClick");
		Assert.Single(HeyzapAds.shown);

		// Zeroing adsCoolDown lets the next Title load show a second ad. Music stops while the ad
		// shows and resumes a frame later, and the cooldown is set back to between 59 and 60.
		AdsInit.instance.adsCoolDown = 0;
		Do("load Title");
		Assert.Equal(2, HeyzapAds.shown.Count);
		Assert.False(MusicSoundManager.instance.audioSource.isPlaying);
		Assert.InRange(AdsInit.instance.adsCoolDown, 59f, 60f);
		Do("frames 1");
		Assert.True(MusicSoundManager.instance.audioSource.isPlaying);

		// With the cooldown cleared again, a crash during a ride also shows an ad, making three in
		// total.
		AdsInit.instance.adsCoolDown = 0;
		Do("load Countryside");
		Do("frames 130");
		Crash();
		Assert.Equal(3, HeyzapAds.shown.Count);

		// Once no-ads is saved, a fresh launch records no ads at all, not even the launch
		// interstitial, and clearing the cooldown changes nothing.
		GameData.SetNoAds(true);
		StartApp();
		Do("load Title");
		AdsInit.instance.adsCoolDown = 0;
		Ride();
		Crash();
		Assert.Empty(HeyzapAds.shown);
	}

	/// <summary>
	/// Watching the video pauses music and hides its button until the next frame. At that point
	/// 1000 cash is added and shown as 1,000, music plays again, and the button is usable.
	/// </summary>
	[Fact]
	public void RewardedVideoAddsCashAndNeedsInternetPanelShowsOffline()
	{
		Do("load Title");
		Do("load Locations");
		Do("click MoreCashDialog.OpenDialog 0");
		Do("click MoreCashDialog.ButtonWatchVideo");
		Assert.False(MusicSoundManager.instance.audioSource.isPlaying);
		Assert.False(GameObject.Find("ButtonWatchVideo") != null);
		Do("frames 1");
		Assert.Equal(1000, GameData.GetCash());
		Assert.Equal("1,000", Text("TextCash"));
		Assert.True(MusicSoundManager.instance.audioSource.isPlaying);
		Assert.True(Find("ButtonWatchVideo").GetComponent<Button>().interactable);

		// Offline, the cash shop opens with its needs-internet panel, and another video tap adds
		// no cash.
		Do("offline");
		Do("click MoreCashDialog.OpenDialog 0");
		Do("click MoreCashDialog.ButtonOpenCashShopDialog");
		Assert.True(Find("CashShopDialog").activeSelf);
		Assert.True(Find("NeedsInternetPanel").activeSelf);
		Do("click MoreCashDialog.ButtonWatchVideo");
		Assert.Equal(1000, GameData.GetCash());
	}

	/// <summary>
	/// Online, the shop shows prices and keeps its restore button hidden. Clicking buy or restore
	/// grants nothing by itself, so cash stays 0 and no-ads stays off.
	/// </summary>
	[Fact]
	public void CashShopShowsPricesAndPurchasesAnswerUnpaid()
	{
		Do("load Title");
		Do("load Locations");
		Do("click MoreCashDialog.ButtonOpenCashShopDialog");
		Assert.False(Find("NeedsInternetPanel").activeSelf);
		Assert.False(Find("ButtonRestorePurchases").activeSelf);
		Assert.Equal("$0.99", Text("TextPrice15k"));
		Assert.Equal("$0.99", Text("TextPriceRemoveAds"));
		Do("click Purchaser.Buy250kCash");
		Do("click Purchaser.BuyRemoveAds");
		Do("click Purchaser.RestorePurchases");
		Assert.Equal(0, GameData.GetCash());
		Assert.False(GameData.GetNoAds());
		Do("click CashShop.ButtonCloseDialog");
		Assert.False(Find("CashShopDialog").activeSelf);
	}

	[Fact]
	public void PaidCashPackAndRemoveAdsAreGranted()
	{
		Do("load Title");
		Do("load Locations");
		// ProcessPurchase is called directly with products built as the store would deliver them.
		// The cash pack adds 50000, shown with a thousands separator.
		Purchaser purchaser = (Purchaser)Engine.FindBehaviour(typeof(Purchaser));
		purchaser.ProcessPurchase(new PurchaseEventArgs(new Product("com.dordalix.highwaycitymotorcycletrafficriderracing.cash50k", ProductType.Consumable)));
		Assert.Equal(50000, GameData.GetCash());
		Assert.Equal("50,000", Text("TextCash"));

		// The no-ads product sets both the saved flag and AdsManager's flag, shows its price as
		// 00.00 and disables its button.
		purchaser.ProcessPurchase(new PurchaseEventArgs(new Product("com.dordalix.highwaycitymotorcycletrafficriderracing.noads", ProductType.NonConsumable)));
		Assert.True(GameData.GetNoAds());
		Assert.True(AdsManager.noAdsPurchased);
		Assert.Equal("00.00", Text("TextPriceRemoveAds"));
		Assert.False(Find("ButtonRemoveAds").GetComponent<Button>().enabled);

		// An unknown product id leaves cash untouched.
		purchaser.ProcessPurchase(new PurchaseEventArgs(new Product("unknown", ProductType.Consumable)));
		Assert.Equal(50000, GameData.GetCash());
	}

	[Fact]
	public void LocationUnlocksWithEnoughCashThenRides()
	{
		// With 25000 cash, Snow cannot be bought: the more-cash dialog opens showing 25,000
		// needed. Neither its go button nor a direct load of Snow leaves Locations.
		GameData.SetCash(25000);
		Do("load Title");
		Do("load Locations");
		Do("click LocationSnow.UnlockScene");
		Assert.True(Find("MoreCashDialog").activeSelf);
		Assert.Equal("25,000", Text("TextCashNeeded"));
		Do("click LocationSnow.GoToScene");
		Assert.Equal("Locations", SceneManager.GetActiveScene().name);
		Do("load Snow");
		Assert.Equal("Locations", SceneManager.GetActiveScene().name);

		// Desert costs 20000, so cash falls from 25000 to 5000. The lock is removed, the go button
		// is enabled, the unlock is saved, and the last analytics event names the location.
		Do("click LocationDesert.UnlockScene");
		Assert.Equal(5000, GameData.GetCash());
		Assert.Equal("5,000", Text("TextCash"));
		Assert.False(Find("LockDesert").activeSelf);
		Assert.True(Find("ButtonGoDesert").GetComponent<Button>().interactable);
		Assert.True(GameData.GetLocationUnloked("Desert"));
		Assert.Equal("Desert", Analytics.events.Last().Value["location"]);

		// Going to Desert spawns the bike. The lock stays off when Locations is loaded again, so
		// the unlock was kept.
		Do("click LocationDesert.GoToScene");
		Assert.Equal("Desert", SceneManager.GetActiveScene().name);
		Assert.True(BikeControl.instance != null);
		Do("load Locations");
		Assert.False(Find("LockDesert").activeSelf);
	}

	[Fact]
	public void BikeOnSaleShowsItsStatsAndUnlock()
	{
		Do("load Title");
		// CrossBike starts locked with these stats, while SportBike is unlocked from the start.
		// Saving CrossBike as unlocked shows on the next Title load.
		CarToBuy cross = Find("CarToBuyCrossBike").GetComponent<CarToBuy>();
		Assert.Equal("CrossBike", cross.carName);
		Assert.Equal(150f, cross.speed);
		Assert.Equal(6f, cross.handling);
		Assert.Equal(0.15f, cross.braking);
		Assert.False(cross.unlocked);
		Assert.True(Find("CarToBuySportBike").GetComponent<CarToBuy>().unlocked);

		GameData.SetCarUnloked("CrossBike");
		Do("load Title");
		Assert.True(Find("CarToBuyCrossBike").GetComponent<CarToBuy>().unlocked);
	}

	[Fact]
	public void NavigationNextBackEscapeAndExitDialog()
	{
		Do("load Title");
		Assert.False(Find("ExitDialog").activeSelf);
		Do("click NavigationManager.ButtonNextClick");
		Assert.Equal("Locations", SceneManager.GetActiveScene().name);
		// Escape steps back from Locations to Title. On Title it opens the exit dialog instead.
		Do("key Escape");
		Assert.Equal("Title", SceneManager.GetActiveScene().name);

		Do("key Escape");
		Assert.True(Find("ExitDialog").activeSelf);
		Do("click NavigationManager.CloseExitDialog");
		Assert.False(Find("ExitDialog").activeSelf);
		Do("key Escape");
		// ExitGame closes the dialog and calls moveTaskToBack on the Android activity.
		Do("click NavigationManager.ExitGame");
		Assert.False(Find("ExitDialog").activeSelf);
		Assert.EndsWith("currentActivity.moveTaskToBack(True)", AndroidJavaObject.lastCall);

		Do("click NavigationManager.ButtonNextClick");
		Do("click NavigationManager.ButtonBackClick");
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void MoreGamesShowsTwoGamesWithImagesAndOpensTheStore()
	{
		// Two frames after Title loads, the more-games group shows two entries, each with a store
		// link and a downloaded image.
		Do("load Title");
		Do("frames 2");
		Assert.True(Find("MoreGamesGroup").activeSelf);
		MoreGamesGame game1 = Find("MoreGame1").GetComponent<MoreGamesGame>();
		Assert.Equal("market://details?id=com.example.samplegameone", game1.storeUrl);
		Assert.Equal("market://details?id=com.example.samplegametwo", Find("MoreGame2").GetComponent<MoreGamesGame>().storeUrl);
		Assert.Equal(110, Find("MoreGame2").GetComponent<RawImage>().texture.width);
		Assert.NotEmpty(Find("MoreGame1").GetComponent<RawImage>().texture.bytes);

		// Tapping the first entry opens its link and logs a MoreGamesPushed event with pushed set
		// to true.
		Do("click MoreGame1.OnClick");
		Assert.Equal(game1.storeUrl, Application.lastOpenedURL);
		Assert.True((bool)Analytics.events.Last(e => e.Key == "MoreGamesPushed").Value["pushed"]);
	}

	[Fact]
	public void MoreGamesStayHiddenOnAnErrorAnswerOrOffline()
	{
		// The http_proxy variable sends requests to a local MoreGamesServer whose file holds an
		// empty JSON array. With no games listed, the group stays hidden.
		string empty = Path.GetTempFileName();
		File.WriteAllText(empty, "[]");
		using (MoreGamesServer server = new MoreGamesServer(empty))
		{
			System.Environment.SetEnvironmentVariable("http_proxy", server.Url);
			Do("load Title");
			Do("frames 2");
			Assert.False(Find("MoreGamesGroup").activeSelf);
		}
		File.Delete(empty);

		// The proxy is pointed back at the default server and the app goes offline, which must
		// also keep the group hidden.
		System.Environment.SetEnvironmentVariable("http_proxy", MoreGamesServer.Default.Url);
		Do("offline");
		Do("load Title");
		Do("frames 2");
		Assert.False(Find("MoreGamesGroup").activeSelf);
	}

	/// <summary>
	/// Exactly three events are expected, in order: the video tap, the run start and the run
	/// finish.
	/// </summary>
	[Fact]
	public void AnalyticsEventsForARunAndTaps()
	{
		Do("load Title");
		Do("load Locations");
		Do("click MoreCashDialog.ButtonWatchVideo");
		Do("frames 1");
		Do("click LocationCountryside.GoToScene");
		Do("frames 300");
		Crash();
		string[] names = Analytics.events.Select(e => e.Key).ToArray();
		Assert.Equal(new[] { "GetCashRewardedVideoPushed", "RunStarted", "RunFinished" }, names);
		Assert.Equal("SportBike(Clone)", Analytics.events[1].Value["character"]);
		Assert.Equal("Countryside", Analytics.events[1].Value["location"]);
		// Distance is reported in kilometres, position z over 1000 to three decimals, so z 2345
		// gives 2.345. The reported score matches the game-over total.
		Assert.Equal(Bike.transform.position.z / 1000f, (float)Analytics.events[2].Value["distance"], 3);
		Assert.Equal(Number("TextTotalScore"), Analytics.events[2].Value["score"]);
	}
}
