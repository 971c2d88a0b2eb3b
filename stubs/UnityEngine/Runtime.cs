// Stand-in for Unity's runtime services: Time (60 frames a second), Input, Application, Debug,
// PlayerPrefs (kept in a file), WWW (real HTTP), WaitForSeconds and the Android Java bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			time = frameCount * deltaTime;
		}

		internal static void Reset() { frameCount = 0; time = 0f; }
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		/// <summary>The phone's tilt; the host sets it.</summary>
		public static Vector3 acceleration { get; set; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		/// <summary>The key counts as pressed during the next frame.</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		internal static void EndFrame() { keysDown.Clear(); }
		internal static void Reset() { keysDown.Clear(); acceleration = Vector3.zero; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		public static int targetFrameRate;
		public static string productName = "Racing Game";
		/// <summary>
		/// Always Android, wherever this runs; Unity reports the platform the player is actually
		/// running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>Switched by the host's offline and online commands.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string lastOpenedURL { get; private set; }

		/// <summary>No browser or store here: the address is noted.</summary>
		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("open URL " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("  " + message); }
	}

	/// <summary>
	/// Kept in the JSON file that PLAYERPREFS_FILE names (playerprefs.json by default), written on
	/// each change so the values outlast a restart.
	/// </summary>
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
		static Store store;

		public static string filePath
		{
			get { return path; }
			set { path = value; store = null; }
		}

		static Store Data
		{
			get
			{
				if (store == null)
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				return store;
			}
		}

		static T Get<T>(Dictionary<string, T> values, string key, T defaultValue)
		{
			return values.TryGetValue(key, out T value) ? value : defaultValue;
		}

		static void Set<T>(Dictionary<string, T> values, string key, T value)
		{
			values[key] = value;
			File.WriteAllText(path, JsonSerializer.Serialize(store));
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(Data.ints, key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(Data.floats, key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(Data.strings, key, defaultValue); }
		public static void SetInt(string key, int value) { Set(Data.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(Data.floats, key, value); }
		public static void SetString(string key, string value) { Set(Data.strings, key, value); }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	/// <summary>
	/// Real HTTP, done when the request is made: a GET, or a POST of the form's fields. Honours the
	/// standard http_proxy variable.
	/// </summary>
	public class WWW : IDisposable
	{
		byte[] body = new byte[0];

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			HttpClientHandler handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
			if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
			// Unity's WWW returns at once and downloads in the background; here the constructor
			// blocks until the response arrives or the ten-second timeout ends.
			using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
			{
				try
				{
					HttpResponseMessage response = form == null ? client.GetAsync(url).Result
						: client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
					body = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (AggregateException e)
				{
					error = e.InnerException.Message;
				}
			}
		}

		/// <summary>
		/// Always true, since the constructor has already finished the request; in Unity it stays
		/// false until the download ends.
		/// </summary>
		public bool isDone { get { return true; } }
		public string error { get; private set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(body); } }

		public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(body); }

		public void Dispose() { body = new byte[0]; }
	}

	/// <summary>No Java here: each call is noted.</summary>
	public class AndroidJavaObject : IDisposable
	{
		readonly string javaName;

		public static string lastCall { get; private set; }

		public AndroidJavaObject(string className) { javaName = className; }

		/// <summary>
		/// Unity reads the Java static field. Here a new object named after the field is returned,
		/// so T must be AndroidJavaObject or the cast throws.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(javaName + "." + fieldName); }

		public T Call<T>(string methodName, params object[] args)
		{
			lastCall = javaName + "." + methodName + "(" + string.Join(", ", args) + ")";
			Debug.Log("android " + lastCall);
			// Every call returns the default of T, so a string or object result is null and a
			// number is zero; Unity returns what the Java method gave back.
			return default(T);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
