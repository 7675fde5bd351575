using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// the game's statics outlive a scene, so the tests that load scenes run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game afresh at a scene, as a new run of the example would, and plays it with the example's lines.
public static class Play
{
	public static void NewGame(int scene)
	{
		Scenes.Register();
		// A fresh prefs file per game keeps scores and the sound setting from leaking between
		// tests.
		PlayerPrefs.path = Path.GetTempFileName();
		// A fixed seed makes the random parts repeat from run to run.
		UnityEngine.Random.InitState(7);
		Time.timeScale = 1;
		Engine.held.Clear();
		// Map's private statics outlive scenes. Each name must match a field, or GetField gives
		// null and SetValue throws.
		foreach (var (name, value) in new (string, object)[] { ("levelNum", 1), ("resetLevel", true), ("playerStartSide", 0f), ("levelData", null) })
			typeof(Map).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		Engine.LoadLevel(scene);
		// One step runs the scene's start, and Clear then drops the sounds and draws it made.
		Engine.Step();
		Engine.Clear();
	}

	public static void Run(params string[] lines)
	{
		foreach (var line in lines) Program.Run(line);
	}

	public static void Frame(string held = null)
	{
		if (held != null) Engine.held.Add(held);
		Engine.Step();
		Engine.held.Clear();
	}

	public static Character Hero => Player.playerCharacter;
	public static GameObject Find(string name) => GameObject.Find(name);
	/// <summary>
	/// Throws NullReferenceException when no object has that name.
	/// </summary>
	public static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	public static T[] All<T>() where T : Component => (T[])Object.FindObjectsOfType(typeof(T));
	public static bool Drawn(string text) => Engine.drawn.Any(d => d.what.Contains(text));
	public static bool Sounded(string clip) => Engine.sounds.Any(s => s.StartsWith(clip));
	public static Sprite SpriteOf(Component c) => Get<SpriteManager>("SpriteManagerEntities").sprites.First(s => s.client == c.gameObject);

	public static void Put(Component c, float x, float y) => c.transform.position = new Vector3(x, y, c.transform.position.z);
}
