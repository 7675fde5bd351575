// The start: does Unity's part for the game's scripts. It registers the build list, loads scene 0, then
// reads standard input a line at a time, runs it and prints what those frames showed; Debug lines go to
// standard error. The first argument names the PlayerPrefs file (PlayerPrefs.txt if not given).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		PlayerPrefs.path = args.Length > 0 ? args[0] : "PlayerPrefs.txt";
		Scenes.Register();
		Engine.LoadLevel(0);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Engine.Clear();
			int first = Engine.frame + 1;
			Console.WriteLine("> " + line);
			Run(line.Trim());
			Print(first);
		}
	}

	public static void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault()?.ToLowerInvariant())
		{
			case "touch":
				string button = words[1];
				int direction = button == "Move" ? int.Parse(words[2]) : 0;
				int frames = Count(words, button == "Move" ? 3 : 2);
				EasyButton.Down(button, direction);
				for (int i = 0; i < frames; i++)
				{
					EasyButton.Press(button, direction);
					Engine.Step();
				}
				EasyButton.Up(button, direction);
				Frames(1);
				break;
			case "swipe":
				EasyTouch.SwipeEnd();
				Frames(1);
				break;
			case "mouse":
				Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
				Frames(1);
				break;
			case "drag":
				// Fire1 pressed at the first point, held while the mouse moves to the second, released there
				Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
				Engine.held.Add("mouse0");
				Frames(1);
				Input.mousePosition = new Vector3(float.Parse(words[3]), float.Parse(words[4]));
				Frames(1);
				Engine.held.Remove("mouse0");
				Frames(1);
				break;
			case "wait":
				Frames(Count(words, 1));
				break;
			case "type":
				// submits the text in the console's input field, as Return does, when the field has the focus
				var field = UnityEngine.Object.FindObjectOfType<InputField>();
				string text = line.Substring(4).Trim();
				if (field != null && field.isFocused)
				{
					field.text = text;
					field.onEndEdit.Invoke(text);
				}
				Frames(1);
				break;
			case null:
				break;
			default:
				// keys or buttons held for that many frames, then released
				var names = words[0].Split(',').Select(n => n == "Fire1" ? "mouse0" : n).ToArray();
				Engine.held.UnionWith(names);
				Frames(Count(words, 1));
				Engine.held.ExceptWith(names);
				Frames(1);
				break;
		}
	}

	static int Count(string[] words, int index) => words.Length > index ? int.Parse(words[index]) : 1;

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step();
	}

	static void Print(int first)
	{
		int frames = Engine.frame - first + 1;
		Console.WriteLine($"  scene {Engine.scene} {Engine.sceneName}, frames {first}-{Engine.frame}, time scale {Time.timeScale}");
		foreach (var draw in Engine.drawn.GroupBy(d => d.what))
			Console.WriteLine($"  drawn: {draw.Key} in {draw.Select(d => d.frame).Distinct().Count()} of {frames} frames");
		var player = UnityEngine.Object.FindObjectOfType<Player>();
		foreach (var text in UnityEngine.Object.FindObjectsOfType(typeof(GUIText)).Cast<GUIText>().Where(t => t.text != ""))
			Console.WriteLine($"  text: {text.name} \"{text.text}\"" + (player == null ? "" : player.tooltipMaterial.GetColor("_Color").g > 0 ? " in green" : " in red"));
		foreach (var sound in Engine.sounds.GroupBy(s => s))
			Console.WriteLine($"  sound: {sound.Key}" + (sound.Count() > 1 ? $" ({sound.Count()} times)" : ""));
		foreach (var emitter in Engine.emitted)
			Console.WriteLine($"  particles: {emitter.Key} {emitter.Value}");
		foreach (var log in Engine.logs)
			Console.Error.WriteLine(log);
		if (UnityEngine.Object.FindObjectOfType<Map>() == null) return;
		foreach (var character in Map.characters)
			Console.WriteLine("  " + Describe(character, character.dead));
		foreach (var prop in Map.props)
			Console.WriteLine("  " + Describe(prop, prop.dead) + $", turned {prop.transform.eulerAngles.z:0}");
		foreach (var o in Scenes.watched)
		{
			var trap = o.GetComponent<Trap>();
			var button = o.GetComponent<Button>();
			Console.WriteLine($"  {o.name}: {(o.active ? "active" : "inactive")}" + (trap == null ? "" : trap.switchedOn ? ", on" : ", off")
				+ (button == null ? "" : button.isEnabled ? ", lit" : ", greyed"));
		}
		foreach (var ship in UnityEngine.Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.gameObject.layer == 15))
			Console.WriteLine($"  ship {ship.name} at {ship.transform.position}");
	}

	// a character's or prop's name, position, action, dead flag and sprite
	static string Describe(Component c, bool dead)
	{
		var action = c.GetType().GetField("action", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c);
		var sprite = UnityEngine.Object.FindObjectsOfType(typeof(SpriteManager)).Cast<SpriteManager>()
			.SelectMany(m => m.sprites).FirstOrDefault(s => s.client == c.gameObject);
		return $"{c.name} at {c.transform.position} {action} {(dead ? "dead" : "alive")}"
			+ (c.gameObject.active ? "" : ", gone")
			+ (sprite == null ? "" : $", frame {sprite.lowerLeftUV} facing {(sprite.width < 0 ? "left" : "right")}");
	}
}
