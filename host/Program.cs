// The start: builds the scenes, loads Title, then reads commands, one a line, from standard input
// (typed, or a file piped in) and prints, after each, what the game logged and what changed on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// The commands Run accepts, printed at start and again whenever the first word is unknown;
	/// NAME is an object's name on screen and Type.Method a script's type or object name and a
	/// public method.
	/// </summary>
	const string Help = "commands: frames N | press NAME | release NAME | tilt X | key Escape | click Type.Method [arg] | "
		+ "toggle NAME on|off | slide NAME VALUE | load SCENE | offline | online | show";

	public static void Main()
	{
		// Invariant culture on every thread, so parsing "0.5" and formatting cash or volumes never
		// depend on the machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Console.WriteLine(Help);
		Scenes.Register();
		// Index 0 is the first scene Scenes.Register adds, Title; Flush carries out any pending
		// load and the Frame after it starts the new scene's scripts, so the first screen shows
		// Title already started.
		SceneManager.LoadScene(0);
		Engine.Flush();
		Engine.Frame();
		Dictionary<string, string> screen = Screen();
		// An empty "before" makes Print list every item of the first screen.
		Print(screen, new Dictionary<string, string>());

		string line;
		// One command a line until end of input; blank lines and lines starting with # are skipped
		// with no screen printed, so a piped script can carry its own notes.
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			bool show = false;
			// Any exception, from a bad argument, a missing name or the game method that was
			// called, is printed after "?" and the loop goes on; the inner exception's message is
			// used when there is one, which for Click is the game method's own.
			try { show = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) { Console.WriteLine("  ? " + (e.InnerException ?? e).Message); }
			// A new scene is shown started
			if (Engine.Flush()) Engine.Frame();
			// The screen after the command is compared with the one before it; after "show" it is
			// compared with nothing, so every item is printed.
			Dictionary<string, string> now = Screen();
			Print(now, show ? new Dictionary<string, string>() : screen);
			screen = now;
		}
	}

	/// <summary>Runs one command; true when the whole screen is to be shown.</summary>
	public static bool Run(string[] words)
	{
		// Null for one-word commands, so int.Parse and float.Parse then throw and Main reports it.
		string argument = words.Length > 1 ? words[1] : null;
		switch (words[0])
		{
			case "frames": Engine.Frames(int.Parse(argument)); break;
			case "press": Tap(argument, true); break;
			case "release": Tap(argument, false); break;
			case "tilt":
				float x = float.Parse(argument, CultureInfo.InvariantCulture);
				// A unit-length gravity vector leaning by x: x 0.6 gives (0.6, 0, -0.8); beyond ±1
				// the Math.Max clamps the root's input to 0, giving z 0 instead of NaN.
				Input.acceleration = new Vector3(x, 0f, -(float)Math.Sqrt(Math.Max(0f, 1f - x * x)));
				break;
			case "key":
				// A frame runs at once, so scripts see the key in that frame's Update.
				Input.PressKey(Enum.Parse<KeyCode>(argument));
				Engine.Frame();
				break;
			case "click": Click(argument, words.Length > 2 ? words[2] : null); break;
			case "toggle":
				Toggle toggle = Find(argument).GetComponent<Toggle>();
				// Anything but "on" means off; a missing third word throws.
				bool on = words[2] == "on";
				// The handler runs only on a real change, so setting a toggle to its current state
				// calls nothing.
				if (toggle.isOn != on)
				{
					toggle.isOn = on;
					// Scenes assigns Settings' methods to onValueChanged, so this runs the same
					// code as the player flicking the toggle.
					toggle.onValueChanged();
				}
				break;
			case "slide":
				Slider slider = Find(argument).GetComponent<Slider>();
				slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
				// Unlike toggle, the slider handler runs even when the value is unchanged.
				slider.onValueChanged();
				break;
			case "load":
				// Only scenes in Scenes.locations are checked: Title and Locations find no entry
				// and load directly, as does the free Countryside; Desert, at 20000, loads only
				// once GameData.GetLocationUnloked returns true for it.
				Scenes.Location location = Scenes.locations.FirstOrDefault(l => l.scene == argument);
				if (location != null && location.price > 0 && !GameData.GetLocationUnloked(argument))
					Console.WriteLine("  ? " + argument + " is locked: unlock it on the Locations screen");
				else SceneManager.LoadScene(argument);
				break;
			case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
			case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
			case "show": return true;
			default: Console.WriteLine("  ? " + Help); break;
		}
		return false;
	}

	static GameObject Find(string name)
	{
		// Turns a missing object into an error that names it, instead of a NullReferenceException
		// on the GetComponent that follows.
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("nothing named " + name + " on screen");
		return go;
	}

	/// <summary>A finger down or up on a control button, through its pointer handlers.</summary>
	public static void Tap(string name, bool down)
	{
		GameObject button = Find(name);
		if (down) button.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());
		else button.GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData());
	}

	/// <summary>
	/// A UI button: the public method the scene wires to it, on the script of that type, or on the
	/// object of that name when several scripts of a type are on screen.
	/// </summary>
	public static void Click(string target, string argument)
	{
		// "Settings.SetSoundStatus" splits into an object or type name and a method name; a target
		// without a dot throws on parts[1].
		string[] parts = target.Split('.');
		GameObject named = GameObject.Find(parts[0]);
		// Script types are looked up by simple name in the game's assembly, the one holding
		// GameController.
		Type type = typeof(GameController).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
		// An object named parts[0] comes first: its first script that has a public method of that
		// name, which tells apart several scripts of one type by the names of their objects.
		MonoBehaviour behaviour = named == null ? null
			: named.GetComponents<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(parts[1]) != null);
		// Otherwise the first script of that type, active objects preferred.
		if (behaviour == null && type != null) behaviour = Engine.FindBehaviour(type);
		if (behaviour == null) throw new ArgumentException("no " + parts[0] + " in this scene");
		MethodInfo method = behaviour.GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance);
		// The one text argument is converted for each parameter with invariant culture, so "click
		// Type.Method 3" passes int 3 to an int parameter; a method with no parameters ignores it.
		object[] args = method.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		// Exceptions from the method arrive wrapped in TargetInvocationException; Main prints the
		// inner one.
		method.Invoke(behaviour, args);
	}

	/// <summary>
	/// "=" lines for items that are new or changed since before, "-" lines for items that have
	/// gone; unchanged items print nothing.
	/// </summary>
	static void Print(Dictionary<string, string> now, Dictionary<string, string> before)
	{
		foreach (KeyValuePair<string, string> item in now)
			if (!before.TryGetValue(item.Key, out string old) || old != item.Value)
				Console.WriteLine("  = " + item.Key + ": " + item.Value);
		foreach (string gone in before.Keys.Where(k => !now.ContainsKey(k)))
			Console.WriteLine("  - " + gone);
	}

	/// <summary>
	/// True when the object or any ancestor carries a Canvas; only such objects are listed as UI.
	/// </summary>
	static bool UnderCanvas(Transform transform)
	{
		for (Transform t = transform; t != null; t = t.parent)
			if (t.GetComponent<Canvas>() != null) return true;
		return false;
	}

	/// <summary>What a player sees and hears, one line an item.</summary>
	public static Dictionary<string, string> Screen()
	{
		Dictionary<string, string> screen = new Dictionary<string, string>();
		screen["scene"] = SceneManager.GetActiveScene().name;
		// Invariant "n0" gives group separators and no decimals: 20000 shows as 20,000.
		screen["cash"] = GameData.GetCash().ToString("n0");
		screen["control type"] = GameData.GetControlType().ToString();
		screen["signed in"] = Social.localUser.authenticated ? "yes" : "no";
		if (MusicSoundManager.instance != null)
		{
			AudioSource music = MusicSoundManager.instance.audioSource;
			// "0.##" drops trailing zeros: 0.5 shows as 0.5, 1 as 1.
			screen["music"] = (music.isPlaying ? "playing" : "paused") + (music.mute ? ", muted" : "") + ", volume " + music.volume.ToString("0.##");
		}
		if (SoundManager.instance != null)
			screen["sound"] = (GameData.GetSound() ? "on" : "off") + ", volume " + SoundManager.instance.audioSource.volume.ToString("0.##");
		if (AdsInit.instance != null)
			screen["ads"] = (GameData.GetNoAds() ? "removed" : "on") + ", cooldown " + Math.Max(0, Math.Ceiling(AdsInit.instance.adsCoolDown)) + " s";
		if (NumPlaysData.instance != null)
			screen["plays today"] = NumPlaysData.instance.numPlays + ", day " + NumPlaysData.instance.numDays;
		// Every reminder writes the same key, so only the last one scheduled is shown.
		foreach (LocalNotification.Scheduled reminder in LocalNotification.scheduled)
			screen["reminder"] = reminder.title + ": " + reminder.text + " at " + reminder.when.ToString("yyyy-MM-dd HH:mm");

		if (GameController.instance != null && BikeControl.instance != null)
		{
			BikeControl bike = BikeControl.instance;
			screen["state"] = GameController.instance.gameState.ToString();
			// speed.z times 3.6 turns m/s into km/h: 50 gives 180.
			screen["bike"] = bike.name + " " + Mathf.RoundToInt(bike.speed.z * 3.6f) + " km/h at x " + bike.transform.position.x.ToString("0.0")
				+ ", z " + Mathf.RoundToInt(bike.transform.position.z) + (bike.isWheelieActive ? ", wheelie" : "");
			// Cars and obstacles on the road are counted by tag among active objects; the pooled
			// figures are the sizes of GameController's two lists.
			screen["traffic"] = Engine.Objects.Count(o => o.activeInHierarchy && o.tag == "Car") + " cars and "
				+ Engine.Objects.Count(o => o.activeInHierarchy && o.tag == "Obstacle") + " obstacles on the road; pooled "
				+ GameController.instance.carIdsNoActive.Count + " cars, " + GameController.instance.obstaclesIdsNoActive.Count + " obstacles";
		}
		if (PlayerSoundManager.instance != null)
		{
			AudioSource engine = PlayerSoundManager.instance.audioSource;
			screen["engine sound"] = engine.clip.name + ", pitch " + engine.pitch.ToString("0.##") + (engine.isPlaying ? "" : ", paused");
		}
		Camera main = Camera.main;
		// When a FollowTargetTitle is also present, the check after this one overwrites the same
		// key.
		if (main != null && main.GetComponent<FollowTarget>() is FollowTarget follow && follow.target != null)
			screen["camera"] = "follows " + follow.target.name + (follow.isRagDoll ? " (ragdoll)" : "");
		if (main != null && main.GetComponent<FollowTargetTitle>() is FollowTargetTitle titleFollow)
			screen["camera"] = "follows " + titleFollow.target.name + " at z " + Mathf.RoundToInt(titleFollow.target.position.z);
		if (SecondCameraCanvas.instance != null && SecondCameraCanvas.instance.GetComponent<Canvas>().worldCamera != null)
			screen["rear mirror"] = SecondCameraCanvas.instance.GetComponent<Canvas>().worldCamera.name;

		// Active objects whose names start with "Road_", ordered by z from nearest to farthest.
		List<string> roads = Engine.Objects.Where(o => o.name.StartsWith("Road_") && o.activeInHierarchy)
			.OrderBy(o => o.transform.position.z).Select(o => o.name + " z " + Mathf.RoundToInt(o.transform.position.z)).ToList();
		if (roads.Count > 0) screen["roads"] = string.Join(", ", roads);

		foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
		{
			if (go.GetComponent<CarToBuy>() is CarToBuy car)
				screen["bike on sale " + car.carName] = "speed " + car.speed + " km/h, handling " + car.handling + ", braking " + car.braking
					+ ", price " + car.price.ToString("n0") + ", " + (car.unlocked ? "unlocked" : "locked");
			if (go.GetComponent<DestroyEffect>() != null)
				screen["effect " + go.name] = "shown";
			// Only UI objects are listed, and never the Canvas objects themselves, so every listed
			// object has a parent to build its key from.
			if (!UnderCanvas(go.transform) || go.GetComponent<Canvas>() != null) continue;
			string key = go.transform.parent.name + "/" + go.name;
			// The first matching kind wins, in the order Text, Toggle, Slider, MoreGamesGame,
			// Button; a button reads as not interactable when it is disabled as well as when
			// interactable is false.
			if (go.GetComponent<Text>() is Text text) screen[key] = "\"" + text.text.Replace("\r\n", " ") + "\"";
			else if (go.GetComponent<Toggle>() is Toggle toggle) screen[key] = toggle.isOn ? "on" : "off";
			else if (go.GetComponent<Slider>() is Slider slider) screen[key] = slider.value.ToString("0.##");
			else if (go.GetComponent<MoreGamesGame>() is MoreGamesGame game)
				screen[key] = "image " + (go.GetComponent<RawImage>().texture is Texture2D image ? image.width + "x" + image.height : "none") + ", store " + game.storeUrl;
			else if (go.GetComponent<Button>() is Button button) screen[key] = button.interactable && button.enabled ? "button" : "button, not interactable";
			else screen[key] = "shown";
		}
		return screen;
	}
}
