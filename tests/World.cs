// The tests' world: one backend for the run; per test a fresh data folder, engine, scenes and project statics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base for test classes: the constructor starts a fresh run, and Dispose deletes that run's data
/// folder and restores the culture captured when the class was first used.
/// </summary>
public abstract class World : IDisposable
{
	/// <summary>
	/// Shared by every test: created on the first Start and never stopped here, so its Received
	/// list keeps growing across tests.
	/// </summary>
	static BackendServer server;
	/// <summary>
	/// Snapshot of the app assemblies' static fields, taken once on the first Start, so that each
	/// later Start can set the scripts' statics back to those values.
	/// </summary>
	static Dictionary<FieldInfo, object> statics;
	static readonly CultureInfo culture = CultureInfo.CurrentCulture;
	protected readonly List<string> Log = new List<string>();
	string data;
	/// <summary>
	/// Length of server.Received at the last Start; Got searches only entries after it, so requests
	/// from earlier tests are skipped.
	/// </summary>
	int mark;

	protected World() { Start(); }

	// A new run of the app: the engine, the scenes and the scripts' statics start over; keep = same device and saved data.
	protected void Start(string platform = "Android", bool keep = false)
	{
		if (server == null)
		{
			// Binding to port 0 lets the OS choose a free port; the probe is stopped at once so
			// the backend can bind that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new BackendServer(port);
			server.Start();
			Environment.SetEnvironmentVariable("UNITY_WWW_SERVER", "http://127.0.0.1:" + port);
			// Open generic types are skipped, and constant and readonly fields are left out, so
			// the snapshot holds only fields that Start writes back.
			statics = new[] { typeof(GameController), typeof(JSONObject) }.SelectMany(t => t.Assembly.GetTypes())
				.Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
		}
		// With keep the previous folder is reused as the app's data path; otherwise Dispose
		// deletes it first, and on the first run, while data is still null, it only restores the
		// culture.
		if (!keep)
		{
			Dispose();
			data = Directory.CreateTempSubdirectory("app-tests-").FullName;
		}
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
		// Every snapshotted field gets its first value back, which undoes any change an earlier
		// test made.
		foreach (var s in statics) s.Key.SetValue(null, s.Value);
		RootController.ResetScenesStack();
		Analytics.events.Clear();
		UnityEngine.Advertisements.Advertisement.shownCount = 0;
		Engine.Reset();
		Engine.Output = Log.Add;
		Scenes.RegisterAll();
		mark = server.Received.Count;
	}

	public void Dispose()
	{
		CultureInfo.CurrentCulture = culture;
		if (data != null) Directory.Delete(data, true);
	}

	protected static string Scene => SceneManager.GetActiveScene().name;
	protected static List<string> Events => Analytics.events.Select(e => e.Key).ToList();
	/// <summary>
	/// Ago formats with the current culture, so its text follows whatever Culture set; InvariantAgo
	/// does not.
	/// </summary>
	protected static string Ago(double hours) => DateTime.Now.AddHours(-hours).ToString();
	protected static string InvariantAgo(double hours) => DateTime.Now.AddHours(-hours).ToString(CultureInfo.InvariantCulture);
	protected static void Culture(string name) => CultureInfo.CurrentCulture = new CultureInfo(name);
	protected static void Wait(float seconds) => Engine.Wait(seconds);
	/// <summary>
	/// Example: if 5 requests had arrived at Start and 8 have arrived now, only the last 3 are
	/// searched.
	/// </summary>
	protected List<string> Got(string part) => server.Received.Skip(mark).Where(l => l.Contains(part)).ToList();
	protected bool Said(string part) => Log.Any(l => l.Contains(part));

	protected static void Load(string scene, float wait = 0.5f)
	{
		Engine.LoadScene(scene);
		Engine.Wait(wait);
	}

	// PATH from a root object, as the host's commands take it; the newest root of that name wins.
	protected static GameObject Go(string path)
	{
		int slash = path.IndexOf('/');
		// Example: "MainMenu/Scroll/Content" takes roots named MainMenu in the reverse of Roots'
		// order and returns the first one that has Scroll/Content. A path with no slash returns
		// the root itself. The method returns null when no root matches.
		foreach (var root in Engine.Roots().Where(r => r.name == (slash < 0 ? path : path.Substring(0, slash))).Reverse())
		{
			var t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
			if (t != null) return t.gameObject;
		}
		return null;
	}

	protected static T Get<T>(string path) => Go(path).GetComponent<T>();
	protected static string Txt(string path) => Get<Text>(path).text;
	/// <summary>
	/// The extra != null uses Unity's equality, which treats a destroyed object as null even though
	/// the type test alone would accept it.
	/// </summary>
	protected static bool On(string path) => Go(path) is GameObject g && g != null && g.activeInHierarchy;
	/// <summary>
	/// Names of Content's children, in their order in the hierarchy, joined with commas.
	/// </summary>
	protected static string Row() => string.Join(",", Go("MainMenu/Scroll/Content").transform.Cast<Transform>().Select(t => t.name));

	protected static void Tap(string path) => Tap(Go(path));

	protected static void Tap(GameObject go)
	{
		Engine.Tap(go);
		// Each tap is followed by one engine frame.
		Engine.Frame();
	}

	// A finger held on an object and lifted, as a scene's pointer events see it.
	protected static void Down(GameObject go)
	{
		foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(EventSystem.current));
	}

	protected static void Up(GameObject go)
	{
		foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData(EventSystem.current));
	}

	protected static void Slide(string path, float value)
	{
		var go = Go(path);
		Down(go);
		// The value changes between the down and up events, so handlers run on release see the new
		// value.
		go.GetComponent<Slider>().value = value;
		Up(go);
	}

	// The saved first start, as PromotionManager keeps it.
	protected static void FirstStart(double hoursAgo)
	{
		PlayerPrefs.SetInt("elvatix_first_time_opening_app", 0);
		PlayerPrefs.SetString("elvatix_first_time_date", InvariantAgo(hoursAgo));
	}

	// A fresh cached video list, so the main menu answers from it.
	protected static void Seed(params string[] items)
	{
		PlayerPrefs.SetString("cache-json-all-data", "[" + string.Join(",", items) + "]");
		PlayerPrefs.SetString("cache-json-all-time", DateTime.Now.ToString());
		PlayerPrefs.SetInt("cache-json-all-dirt", 0);
	}

	protected static string V(string id, string category, string user = "1", string weight = "1", string channel = "UCsunnyLearningClub00001") =>
		"{\"youtube_id\":\"" + id + "\",\"user_id\":\"" + user + "\",\"weight\":\"" + weight + "\",\"category\":\"" + category + "\",\"type\":\"video\",\"title\":\"" + id
		+ "\",\"thumb\":\"http://img.example/thumb/" + id + ".png\",\"userImg\":\"http://img.example/avatar/" + channel + ".png\",\"channelId\":\"" + channel + "\",\"duration\":\"0:03:20\"}";

	// A video a parent added: only id, type and category, so its preview comes from the YouTube API.
	protected static string U(string id, string category, string type = "video") =>
		"{\"youtube_id\":\"" + id + "\",\"user_id\":\"7\",\"weight\":\"0\",\"category\":\"" + category + "\",\"type\":\"" + type + "\"}";

	protected static void Profiles(string json) => PlayerPrefs.SetString("profiles-json", json);

	protected static string P(int id, string name, bool belvanor = true, string videos = "") =>
		"{\"id\":" + id + ",\"name\":\"" + name + "\",\"age\":5,\"avatar\":0,\"belvanor\":" + (belvanor ? "true" : "false") + ",\"videos\":[" + videos + "]}";

	// The gate's buttons in the order of the words it shows, found by the picture each button shows.
	protected static int[] Sequence()
	{
		var gate = ParentalGateController.s_instance;
		var words = Enumerable.Range(0, 9).Select(k => GameController.textController.GetText("parentgate-word-" + k, true).ToUpper()).ToList();
		// Each shown word is looked up among the nine text entries. Its index picks a sprite, and
		// the index of the button whose image shows that sprite is returned. Example: with "SUN,
		// CAT", the result is the button showing SUN's sprite, then the one showing CAT's.
		return gate.passwordTextUI.text.Split(", ").Select(w => Array.FindIndex(gate.buttonImages, i => i.sprite == gate.sprites[words.IndexOf(w)])).ToArray();
	}

	protected static void Press(int button) => Tap(ParentalGateController.s_instance.buttonImages[button].gameObject);

	protected static void Solve()
	{
		foreach (int i in Sequence()) Press(i);
	}

	protected static void OpenMenu()
	{
		Tap("MainMenu/Parental");
		Solve();
		// One second passes after the last press before the test goes on.
		Wait(1);
	}
}

public class Hook : IServerHook, IParentalGateCallback
{
	/// <summary>
	/// One counter per callback, each raised by one on every call.
	/// </summary>
	public int data, cache, gate;
	public void OnServerDataRetrieved() { data++; }
	public void OnServerDataRetrievedForCache() { cache++; }
	public void ParentalGateCallback_Correct() { gate++; }
}
