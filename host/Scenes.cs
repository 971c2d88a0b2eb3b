// Unity's part: builds, in code, the objects of each scene that the game's jobs need. Missing art
// is a blank placeholder: plain objects with box colliders, labels and panels.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// A ride scene and the cash it costs; price 0 means free from the start.
	/// </summary>
	public class Location
	{
		public string scene;
		public int price;
	}

	/// <summary>
	/// Read by Register, BuildLocations and Program's load command, which refuses a priced scene
	/// until it is unlocked.
	/// </summary>
	public static readonly Location[] locations =
	{
		new Location { scene = "Countryside", price = 0 },
		new Location { scene = "Desert", price = 20000 },
		new Location { scene = "Snow", price = 50000 },
	};

	/// <summary>
	/// The order fixes the build indices: Title 0, Locations 1, then Countryside 2, Desert 3 and
	/// Snow 4, so SceneManager.LoadScene(0) opens Title; the three ride scenes are all built by
	/// BuildRide and differ only in name.
	/// </summary>
	public static void Register()
	{
		Engine.AddScene("Title", BuildTitle);
		Engine.AddScene("Locations", BuildLocations);
		foreach (Location location in locations)
			Engine.AddScene(location.scene, BuildRide);
	}

	#region Helpers

	/// <summary>
	/// Tag and parent are set before SetActive, so an object made inactive, such as a hidden panel,
	/// starts out that way in its scene.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, string tag = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		go.transform.SetParent(parent);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// A new object, at the root or under parent, carrying one component of type T.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		return Obj(name, parent).AddComponent<T>();
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>
	/// Trigger boxes make the physics step send OnTriggerEnter instead of OnCollisionEnter.
	/// </summary>
	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Program.Screen lists only objects under an object carrying Canvas, and skips the canvas
	/// object itself.
	/// </summary>
	static Transform Canvas(string name)
	{
		GameObject canvas = Obj(name);
		canvas.AddComponent<Canvas>();
		return canvas.transform;
	}

	/// <summary>
	/// The MainCamera tag names the object "Main Camera", the name BuildTitle and BuildRide then
	/// look it up by; any other camera is named after its tag.
	/// </summary>
	static void Camera(string tag, Vector3 position)
	{
		GameObject camera = Obj(tag == "MainCamera" ? "Main Camera" : tag, null, tag);
		camera.transform.position = position;
		camera.AddComponent<Camera>();
	}

	/// <summary>
	/// A null clip leaves the source with none.
	/// </summary>
	static AudioSource Audio(GameObject go, string clip)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip == null ? null : new AudioClip(clip);
		return source;
	}

	/// <summary>
	/// The same as Add, always as a root object.
	/// </summary>
	static T Manager<T>(string name) where T : MonoBehaviour, new()
	{
		return Add<T>(name);
	}

	/// <summary>
	/// Four road prefabs, each 16 wide and 100 long with its top at y -0.4; with barriers, trigger
	/// walls stand at x ±7.6 along the whole length.
	/// </summary>
	static GameObject[] Roads(bool barriers)
	{
		GameObject[] roads = new GameObject[4];
		for (int i = 0; i < roads.Length; i++)
		{
			GameObject road = Obj("Road" + i, null, "Road");
			Box(road, new Vector3(0f, -0.5f, 0f), new Vector3(16f, 0.2f, 100f));
			road.AddComponent<Renderer>().size = new Vector3(16f, 0.2f, 100f);
			if (barriers)
			{
				Box(Obj("BarrierLeft", road.transform, "CrashBarrier"), new Vector3(-7.6f, 0.5f, 0f), new Vector3(1f, 1f, 100f), true);
				Box(Obj("BarrierRight", road.transform, "CrashBarrier"), new Vector3(7.6f, 0.5f, 0f), new Vector3(1f, 1f, 100f), true);
				// One road has a turbo pad in the middle
				if (i == roads.Length - 1)
					Box(Obj("TurboPad", road.transform, "Turbo"), new Vector3(0f, 0.5f, 0f), new Vector3(1.5f, 1f, 2f), true);
			}
			// MakePrefab takes the road and its barriers out of the scene, so none of them collide
			// or get messages until copies are instantiated.
			roads[i] = Engine.MakePrefab(road);
		}
		return roads;
	}

	/// <summary>
	/// One bike prefab with its own rider ragdoll prefab; only the speeds, brake step and
	/// cross-bike flag given here tell the bikes apart.
	/// </summary>
	static GameObject Bike(string name, float maxSpeed, float xSpeed, float brakeStep, bool isCrossBike)
	{
		GameObject ragDoll = Obj("RiderRagDoll");
		ragDoll.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
		// The ragdoll stays out of the scene, reachable only through driverRagDollPrefab.
		Engine.MakePrefab(ragDoll);

		GameObject bike = Obj(name, null, "Player");
		Box(bike, new Vector3(0f, 0.75f, 0f), new Vector3(0.8f, 1.5f, 2f));
		bike.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
		// The bike's AudioSource starts with no clip; PlayerSoundManager gets the engine and turbo
		// clips and a pitch range from 0.9 to 1.2.
		Audio(bike, null);
		PlayerSoundManager sound = bike.AddComponent<PlayerSoundManager>();
		sound.clipEngineSlow = new AudioClip("EngineSlow");
		sound.clipEngineMedium = new AudioClip("EngineMedium");
		sound.clipEngingeFast = new AudioClip("EngineFast");
		sound.clipTurbo = new AudioClip("Turbo");
		sound.lowSoundPitch = 0.9f;
		sound.highSoundPitch = 1.2f;
		BikeControl control = bike.AddComponent<BikeControl>();
		control.driverRagDollPrefab = ragDoll;
		control.maxSpeed = maxSpeed;
		control.xSpeed = xSpeed;
		control.brakeStep = brakeStep;
		// Every bike accelerates by the same 0.08 step.
		control.accelerationStep = 0.08f;
		control.isCrossBike = isCrossBike;
		// The Animator sits on a child named Rider, not on the bike itself.
		Obj("Rider", bike.transform).AddComponent<Animator>();
		return Engine.MakePrefab(bike);
	}

	static List<GameObject> BikePrefabs()
	{
		// Each call builds fresh prefabs, so the title scene and each ride scene get their own
		// SportBike and CrossBike.
		return new List<GameObject> { Bike("SportBike", 180f, 5f, 0.1f, false), Bike("CrossBike", 150f, 6f, 0.15f, true) };
	}

	/// <summary>
	/// The box is centred at half the height, so a car's box runs from y 0 up to its height;
	/// commonLevel is stored on ObstacleCar as given.
	/// </summary>
	static GameObject Traffic(string name, string tag, int commonLevel, Vector3 size)
	{
		GameObject car = Obj(name, null, tag);
		Box(car, new Vector3(0f, size.y / 2f, 0f), size);
		car.AddComponent<ObstacleCar>().commonLevel = commonLevel;
		return Engine.MakePrefab(car);
	}

	#endregion

	/// <summary>
	/// Runs while Engine's loading flag is set, so no Awake or OnEnable is sent until the whole
	/// scene has been built, and scripts can count on the fields set below.
	/// </summary>
	static void BuildTitle()
	{
		// Persistent managers: music first, the first ad pauses it
		Audio(Manager<MusicSoundManager>("MusicSoundManager").gameObject, "Music");
		// The shared SoundManager gets the button, crash and chaser-attack clips.
		SoundManager sound = Manager<SoundManager>("SoundManager");
		Audio(sound.gameObject, null);
		sound.clipButton = new AudioClip("Button");
		sound.clipCrash = new AudioClip("Crash");
		sound.clipChaserAttack = new AudioClip("ChaserAttack");
		Manager<AnalyticsIntegration>("AnalyticsIntegration");
		Manager<Assets.Scripts.GameServices>("GameServices");
		Manager<NumPlaysData>("NumPlaysData");
		Manager<NotificationManager>("NotificationManager");
		Manager<AdsInit>("AdsInit");
		Manager<AdsTitle>("AdsTitle");

		// The title ride: roads recycle under the moving bike, the camera follows it
		Add<RoadGeneratorTitle>("RoadGenerator").roadPrefabs = Roads(false);
		GameObject titleBike = Obj("TitleBike", null, "Player");
		titleBike.AddComponent<TitleRide>();
		Camera("MainCamera", new Vector3(0f, 3f, -8f));
		// Found by name right after Camera made it; the offset equals the camera's start position,
		// (0, 3, -8).
		FollowTargetTitle follow = GameObject.Find("Main Camera").AddComponent<FollowTargetTitle>();
		follow.target = titleBike.transform;
		follow.offset = new Vector3(0f, 3f, -8f);

		// Bikes on sale
		List<GameObject> bikes = BikePrefabs();
		for (int i = 0; i < bikes.Count; i++)
		{
			CarToBuy car = Add<CarToBuy>("CarToBuy" + bikes[i].name);
			car.objCar = bikes[i];
			// SportBike costs 0 and is unlocked; CrossBike costs 30000 and starts locked.
			car.price = i * 30000;
			car.unlocked = i == 0;
		}

		Transform ui = Canvas("TitleCanvas");
		GameObject menu = Obj("MainMenu", ui);
		// The title text is the product name in capitals.
		Label("TextTitle", menu.transform, Application.productName.ToUpperInvariant());
		GameObject settingsPanel = Obj("SettingsPanel", ui);
		Settings settings = Add<Settings>("Settings");
		settings.uiCanvas = menu;
		settings.settingsCanvas = settingsPanel;
		// Each setting's onValueChanged is a Settings method, the same one Program's toggle and
		// slide commands call.
		settings.toogleSound = Add<Toggle>("ToggleSound", settingsPanel.transform);
		settings.toogleSound.onValueChanged = settings.SetSoundStatus;
		settings.sliderSound = Add<Slider>("SliderSound", settingsPanel.transform);
		settings.sliderSound.onValueChanged = settings.SetSoundVolume;
		settings.toogleMusic = Add<Toggle>("ToggleMusic", settingsPanel.transform);
		settings.toogleMusic.onValueChanged = settings.SetMusicStatus;
		settings.sliderMusic = Add<Slider>("SliderMusic", settingsPanel.transform);
		settings.sliderMusic.onValueChanged = settings.SetMusicVolume;
		settings.labelControl = Label("LabelControl", settingsPanel.transform);
		settings.btnSignIn = Obj("ButtonSignIn", settingsPanel.transform);
		settings.txtGoogleSignIn = Label("TextSignIn", settings.btnSignIn.transform);
		settings.objInApps = Obj("InAppsPanel", settingsPanel.transform);
		// InfoPanel starts hidden and sits directly under the canvas, outside SettingsPanel.
		settings.objInfo = Obj("InfoPanel", ui, null, false);
		Label("TextInfo", settings.objInfo.transform, "Ride through the traffic as far as you can. Tilt or touch to steer.");

		NavigationManager navigation = Add<NavigationManager>("NavigationManager");
		navigation.isTitleScene = true;
		navigation.sceneToGoNext = "Locations";
		// The exit dialog starts shown; the loading panel starts hidden.
		navigation.exitDialog = Obj("ExitDialog", ui);
		Label("TextExit", navigation.exitDialog.transform, "EXIT THE GAME?");
		navigation.loadingPanel = Obj("LoadingPanel", ui, null, false);

		MoreGamesLoader moreGames = Add<MoreGamesLoader>("MoreGamesLoader");
		moreGames.groupMoreGames = Obj("MoreGamesGroup", ui);
		// Each more-games slot carries a RawImage for its picture, which Program.Screen reports
		// with the game's store link.
		moreGames.game1 = Obj("MoreGame1", moreGames.groupMoreGames.transform).AddComponent<RawImage>().gameObject.AddComponent<MoreGamesGame>();
		moreGames.game2 = Obj("MoreGame2", moreGames.groupMoreGames.transform).AddComponent<RawImage>().gameObject.AddComponent<MoreGamesGame>();
	}

	/// <summary>
	/// One TextCash label is shared by every LocationToBuy, MoreCashDialog and Purchaser, and one
	/// hidden LoadingPanel by the location panels and NavigationManager.
	/// </summary>
	static void BuildLocations()
	{
		Camera("MainCamera", Vector3.zero);
		Transform ui = Canvas("LocationsCanvas");
		Text cash = Label("TextCash", ui);
		GameObject loading = Obj("LoadingPanel", ui, null, false);

		foreach (Location location in locations)
		{
			GameObject panel = Obj("Location" + location.scene, ui);
			LocationToBuy toBuy = panel.AddComponent<LocationToBuy>();
			toBuy.sceneName = location.scene;
			toBuy.scenePrice = location.price;
			// Only free locations start unlocked and have no lock object; priced ones get a Lock
			// child.
			toBuy.sceneUnlocked = location.price == 0;
			toBuy.btnGoToScene = Add<Button>("ButtonGo" + location.scene, panel.transform);
			toBuy.objLock = location.price == 0 ? null : Obj("Lock" + location.scene, panel.transform);
			toBuy.textPrice = Label("TextPrice" + location.scene, panel.transform);
			toBuy.textCurrentCash = cash;
			toBuy.loadingPanel = loading;
		}

		// Both dialogs start hidden, and the needs-internet panel inside the cash shop does too.
		GameObject dialog = Obj("MoreCashDialog", ui, null, false);
		GameObject shop = Obj("CashShopDialog", ui, null, false);
		MoreCashDialog moreCash = Add<MoreCashDialog>("MoreCash");
		moreCash.textCurrentCash = cash;
		moreCash.objDialog = dialog;
		moreCash.objCashShopDialog = shop;
		moreCash.panelNeedsInternet = Obj("NeedsInternetPanel", shop.transform, null, false);
		Label("TextNeedsInternet", moreCash.panelNeedsInternet.transform, "AN INTERNET CONNECTION IS NEEDED");
		moreCash.textCashNeeded = Label("TextCashNeeded", dialog.transform);
		moreCash.textCashReward = Label("TextCashReward", dialog.transform);
		moreCash.btnWatchVideo = Add<Button>("ButtonWatchVideo", dialog.transform);

		CashShop cashShop = Add<CashShop>("CashShop");
		cashShop.objCashShopDialog = shop;
		cashShop.buttonRestorePurchases = Obj("ButtonRestorePurchases", shop.transform);
		Purchaser purchaser = Add<Purchaser>("Purchaser");
		purchaser.textCurrentCash = cash;
		purchaser.textProduct15k = Label("TextPrice15k", shop.transform);
		purchaser.textProduct50k = Label("TextPrice50k", shop.transform);
		purchaser.textProduct100k = Label("TextPrice100k", shop.transform);
		purchaser.textProduct250k = Label("TextPrice250k", shop.transform);
		purchaser.btnBuyRemoveAds = Add<Button>("ButtonRemoveAds", shop.transform);
		purchaser.textProductRemoveAds = Label("TextPriceRemoveAds", purchaser.btnBuyRemoveAds.transform);

		// No sceneToGoNext here; only the way back to Title is set.
		NavigationManager navigation = Add<NavigationManager>("NavigationManager");
		navigation.sceneToGoBack = "Title";
		navigation.loadingPanel = loading;
	}

	/// <summary>
	/// Used for Countryside, Desert and Snow alike, so the three rides differ only in scene name.
	/// </summary>
	static void BuildRide()
	{
		Camera("MainCamera", new Vector3(0f, 3f, -6f));
		GameObject mainCamera = GameObject.Find("Main Camera");
		mainCamera.AddComponent<FollowTarget>().offset = new Vector3(0f, 3f, -6f);
		mainCamera.AddComponent<Animation>();
		// A second camera, tagged and named RearMirrorCamera, with a root canvas carrying
		// SecondCameraCanvas beside it.
		Camera("RearMirrorCamera", new Vector3(0f, 2f, 0f));
		Obj("RearMirrorCanvas").AddComponent<Canvas>().gameObject.AddComponent<SecondCameraCanvas>();

		// HUD
		Transform ui = Canvas("HUDCanvas");
		UIManager hud = Add<UIManager>("UIManager");
		hud.objDataPanel = Obj("DataPanel", ui);
		Transform data = hud.objDataPanel.transform;
		hud.textScore = Label("TextScore", data);
		hud.textSpeed = Label("TextSpeed", data);
		hud.textDistance = Label("TextDistance", data);
		hud.btnPause = Add<Button>("ButtonPause", data);
		hud.objHighSpeed = Obj("HighSpeedPanel", data);
		hud.textHighSpeed = Label("TextHighSpeed", hud.objHighSpeed.transform);
		hud.textCloseCallPoints = Label("TextCloseCallPoints", data);
		// The close-call label also gets a RectTransform, kept in transformCloseCallPoints.
		hud.transformCloseCallPoints = hud.textCloseCallPoints.gameObject.AddComponent<RectTransform>();
		hud.objCloseCallCombo = Obj("CloseCallComboPanel", data);
		hud.textCloseCallCombo = Label("TextCloseCallCombo", hud.objCloseCallCombo.transform);
		hud.objWheelie = Obj("WheeliePanel", data);
		hud.textWheelie = Label("TextWheelie", hud.objWheelie.transform);

		hud.objControlTilt = Obj("ControlTilt", ui);
		hud.objControlTouch = Obj("ControlTouch", ui);
		// The touch panel gets all five buttons and the tilt panel leaves out Left and Right, so
		// Up, Down and Wheelie each exist twice under the same name, once per panel.
		foreach (string button in new[] { "ButtonUp", "ButtonDown", "ButtonWheelie", "ButtonLeft", "ButtonRight" })
		{
			foreach (GameObject panel in new[] { hud.objControlTilt, hud.objControlTouch })
			{
				if (panel == hud.objControlTilt && (button == "ButtonLeft" || button == "ButtonRight"))
					continue;
				Add<ControlButton>(button, panel.transform).gameObject.AddComponent<Button>();
			}
		}

		hud.objGameOver = Obj("GameOverPanel", ui);
		Transform over = hud.objGameOver.transform;
		hud.textTotalScore = Label("TextTotalScore", over);
		hud.textTotalDistance = Label("TextTotalDistance", over);
		hud.textTotalCloseCalls = Label("TextTotalCloseCalls", over);
		hud.textTotalHighSpeed = Label("TextTotalHighSpeed", over);
		hud.textTotalWheelie = Label("TextTotalWheelie", over);
		hud.textCashDistance = Label("TextCashDistance", over);
		hud.textCashCloseCalls = Label("TextCashCloseCalls", over);
		hud.textCashHighSpeed = Label("TextCashHighSpeed", over);
		hud.textCashWheelie = Label("TextCashWheelie", over);
		hud.textTotalCash = Label("TextTotalCash", over);
		hud.textCurrentCash = Label("TextCurrentCash", over);
		hud.objBrokenGlass = Obj("BrokenGlass", ui);
		hud.objPause = Obj("PausePanel", ui);
		hud.textResumeCooldown = Label("TextResumeCooldown", ui);
		hud.loadingPanel = Obj("LoadingPanel", ui, null, false);
		hud.rateUsDialog = Obj("RateUsDialog", ui, null, false);
		hud.textRateUs = Label("TextRateUs", hud.rateUsDialog.transform);

		Add<ScoreManager>("ScoreManager");
		// Ride roads are the version with barriers, handed over as a list where the title takes
		// the array.
		Add<RoadGenerator>("RoadGenerator").roadPrefabs = new List<GameObject>(Roads(true));

		GameController game = Add<GameController>("GameController");
		game.playerPrefabs = BikePrefabs();
		// Five car prefabs tagged Car and one obstacle tagged Obstacle, the tags Program.Screen
		// counts.
		game.trafficCarsPrefabs = new List<GameObject>
		{
			Traffic("Car_Sedan", "Car", 5, new Vector3(1.8f, 1.5f, 4f)),
			Traffic("Car_Hatchback", "Car", 5, new Vector3(1.7f, 1.5f, 3.6f)),
			Traffic("Car_Van", "Car", 4, new Vector3(1.9f, 2f, 4.5f)),
			Traffic("Car_Taxi", "Car", 4, new Vector3(1.8f, 1.5f, 4f)),
			Traffic("Car_Truck", "Car", 2, new Vector3(2f, 3f, 8f)),
		};
		game.obstaclePrefabs = new List<GameObject> { Traffic("Obstacle_Cones", "Obstacle", 1, new Vector3(1.5f, 1f, 1f)) };
		// Four lanes 4 apart and centred on the road, inside the barriers at ±7.6; game.lanes must
		// already hold at least four slots.
		float[] lanesX = { -6f, -2f, 2f, 6f };
		for (int i = 0; i < lanesX.Length; i++)
		{
			game.lanes[i] = Obj("Lane" + i).transform;
			game.lanes[i].position = new Vector3(lanesX[i], 0f, 0f);
		}

		// Effects that go after their time
		Add<DestroyEffect>("StartSmoke").time = 1.5f;
		DestroyEffect speedLines = Add<DestroyEffect>("SpeedLines");
		speedLines.time = 3f;
		speedLines.OnlyDeactivate = true;
	}
}

/// <summary>Stands in for the title scene's animation: the title bike rides forward.</summary>
public class TitleRide : MonoBehaviour
{
	/// <summary>
	/// World units a second, straight along +z.
	/// </summary>
	public float speed = 20f;

	void Update()
	{
		// Scaled by the frame's time, so the distance covered does not depend on the number of
		// frames: a 0.02 s frame moves it 0.4.
		transform.position = transform.position + Vector3.forward * speed * Time.deltaTime;
	}
}
