using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, with its own saved data, through the host's scenes and commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("http_proxy", MoreGamesServer.Default.Url);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		UnityEngine.Random.InitState(3);
		StartApp();
	}

	/// <summary>A new start of the app: the saved data is read again from its file.</summary>
	protected void StartApp()
	{
		Engine.Reset();
		PlayerPrefs.filePath = prefs;
		AdsManager.isStarted = false;
		typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Scenes.Register();
	}

	/// <summary>No script threw along the way.</summary>
	public void Dispose()
	{
		File.Delete(prefs);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>One host command, as typed.</summary>
	protected static void Do(string command)
	{
		Program.Run(command.Split(' '));
		if (Engine.Flush()) Engine.Frame();
	}

	/// <summary>From the title to a ride, past its countdown.</summary>
	protected static void Ride(string scene = "Countryside")
	{
		Do("load Title");
		Do("load " + scene);
		Do("frames 130");
	}

	/// <summary>A traffic car on the road, taken from its pool when none is.</summary>
	protected static GameObject Car()
	{
		GameObject car = Engine.Objects.Where(o => o.tag == "Car").OrderBy(o => o.activeSelf ? 0 : 1).First();
		GameController.instance.carIdsNoActive.Remove(int.Parse(car.name.Split('_').Last()));
		car.SetActive(true);
		return car;
	}

	/// <summary>A traffic car put in the bike's way, then time for the game-over window.</summary>
	protected static void Crash()
	{
		Car().transform.position = Bike.transform.position + new Vector3(0f, 0f, 5f);
		Do("frames 70");
	}

	protected static BikeControl Bike { get { return BikeControl.instance; } }

	protected static GameObject Find(string name) { return Engine.Objects.First(o => o.name == name); }

	protected static string Text(string name) { return Find(name).GetComponent<Text>().text; }

	protected static int Number(string name) { return int.Parse(Text(name).Replace(",", "")); }
}

/// <summary>The more-games replacement server from stubs/moregames, on a free port of this machine.</summary>
public sealed class MoreGamesServer : IDisposable
{
	public static readonly MoreGamesServer Default = new MoreGamesServer(null);

	readonly Process process;
	public readonly string Url;

	public MoreGamesServer(string dataFile)
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "stubs", "moregames", "server.py"))) root = Path.GetDirectoryName(root);
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		process = Process.Start(new ProcessStartInfo("python3", "stubs/moregames/server.py " + port + " " + dataFile)
		{
			WorkingDirectory = root,
			RedirectStandardOutput = true,
		});
		process.StandardOutput.ReadLine();
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => Dispose();
		Url = "http://127.0.0.1:" + port;
	}

	public void Dispose()
	{
		if (!process.HasExited) process.Kill();
	}
}
