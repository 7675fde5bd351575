// Stand-in for the Unity engine: a plain engine, not a rebuild of Unity, on which the game's scripts
// run outside Unity. Written from its callers (src/, example/, tests/), holding only the members they
// use. Engine is the host's side: the build list of scenes, the frame step, the input held in a frame
// and what a frame showed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)System.Math.Sqrt(sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator *(float f, Vector3 a) => a * f;
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#})", x, y, z);
	}

	public struct Quaternion
	{
		public static Quaternion identity => new Quaternion();
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0} {2:0}x{3:0})", x, y, width, height);
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public enum KeyCode { Return, UpArrow, DownArrow, LeftArrow, RightArrow, KeypadPlus, KeypadMinus }
	public enum SystemLanguage { English, Chinese, ChineseSimplified, ChineseTraditional }
	public enum ScaleMode { StretchToFill }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public static float Abs(float f) => System.Math.Abs(f);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Round(float f) => (float)System.Math.Round(f);
		public static float Ceil(float f) => (float)System.Math.Ceiling(f);
		public static float Floor(float f) => (float)System.Math.Floor(f);
		public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static float value => (float)random.NextDouble();
		public static int Range(int min, int max) => random.Next(min, max);
		public static void InitState(int seed) => random = new System.Random(seed);
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Returns deltaTime unchanged, whereas Unity averages it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1280x720 here, while Unity reports the real screen or window
		/// size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.logs.Add("Log: " + message);
		public static void LogWarning(object message) => Engine.logs.Add("Warning: " + message);
		public static void LogError(object message) => Engine.logs.Add("Error: " + message);
	}

	public static class Application
	{
		/// <summary>
		/// Gives only Chinese or English, taken from the current culture, whereas Unity reports the
		/// operating system's language from a much longer list.
		/// </summary>
		public static SystemLanguage systemLanguage =>
			CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.Chinese : SystemLanguage.English;
		public static void LoadLevel(int index) => Engine.pending = index;
		public static void LoadLevel(string name) => Engine.pending = Engine.scenes.FindIndex(s => s.name == name);
	}

	public static class Input
	{
		// names of what is held this frame and the frame before: keys ("w", "up", "return"), "~", "mouse0"
		internal static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
		public static Vector3 mousePosition { get; set; }

		static string Name(KeyCode key) => key switch
		{
			KeyCode.Return => "return",
			KeyCode.UpArrow => "up",
			KeyCode.DownArrow => "down",
			KeyCode.LeftArrow => "left",
			KeyCode.RightArrow => "right",
			KeyCode.KeypadPlus => "keypad+",
			_ => "keypad-",
		};
		static string Button(string button) => button == "Fire1" ? "mouse0" : button == "Fire2" ? "~" : button;

		public static bool GetKeyDown(string name) => held.Contains(name) && !before.Contains(name);
		public static bool GetKeyUp(string name) => !held.Contains(name) && before.Contains(name);
		public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
		public static bool GetKeyUp(KeyCode key) => GetKeyUp(Name(key));
		public static bool GetButtonDown(string button) => GetKeyDown(Button(button));
		public static bool GetButtonUp(string button) => GetKeyUp(Button(button));
		public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse" + button);
	}

	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, string> values = new Dictionary<string, string>();

		// host side: the plain text file that keeps the settings, read now and written on each change
		public static string path
		{
			get => file;
			set
			{
				file = value;
				values = File.Exists(value) ? File.ReadAllLines(value).Select(line => line.Split('=', 2))
					.ToDictionary(pair => pair[0], pair => pair[1]) : new Dictionary<string, string>();
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static void SetString(string key, string value)
		{
			values[key] = value;
			// Rewrites the whole file on every change, whereas Unity keeps changes in memory until
			// PlayerPrefs.Save or quit.
			if (file != null) File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
			// Only a file named path plus .bytes under a Resources folder beside the program is
			// found, and it is always returned as a TextAsset.
			return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) } : null;
		}
	}

	public static class GUI
	{
		public static int depth;
		/// <summary>
		/// These calls only record a line in Engine.drawn and draw nothing.
		/// </summary>
		public static void Box(Rect position, Texture image, GUIStyle style) => Engine.Draw("Box " + image?.name + " " + position);
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => Engine.Draw("DrawTexture " + image?.name + " " + position);
		public static string TextArea(Rect position, string text, GUIStyle style) => TextArea(position, text, -1, style);
		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
		{
			Engine.Draw("TextArea \"" + text + "\" " + position);
			// Returns the text unchanged, since nothing can edit it here; Unity's TextArea returns
			// what the user typed.
			return text;
		}
	}

	public class GUIStyle { }
	public class GUIContent { }

	public class Object
	{
		public virtual string name { get; set; }

		public static Object Instantiate(Object original) => Engine.Clone(original, null);
		/// <summary>
		/// The rotation argument is ignored here; Unity applies it to the copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position);
		public static void Destroy(Object obj) => Engine.destroyed.Add(obj);
		public static void DontDestroyOnLoad(Object target) => Engine.Root(target).kept = true;
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.Live().SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
			var array = Array.CreateInstance(type, found.Length);
			Array.Copy(found, array, found.Length);
			return (Object[])array;
		}
	}

	public class Texture : Object { }
	public class AudioClip : Object { }
	public class TextAsset : Object { public byte[] bytes; }

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Vector2 mainTextureOffset;
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
		public Color GetColor(string propertyName) => colors[propertyName];
	}

	public sealed class GameObject : Object
	{
		/// <summary>
		/// Any string is taken as a tag here, whereas Unity throws when a tag that is not defined
		/// is set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true, kept, prefab, gone;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
		}

		public static GameObject Find(string name) => Engine.Live().FirstOrDefault(o => o.name == name);
		public GameObject gameObject => this;
		public bool active
		{
			get => activeSelf && (transform.parent == null || transform.parent.gameObject.active);
			set => SetActive(value);
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			if (prefab || Engine.building) return;
			if (value) Engine.Wake(this);
			else foreach (var behaviour in Engine.Behaviours(this)) if (behaviour.awoken) Engine.Call(behaviour, "OnDisable");
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			if (!Engine.building && !prefab && active) Engine.Wake(this);
			return component;
		}

		public void SendMessage(string methodName) => Engine.Send(this, methodName, new object[0], SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, new object[0], options);
		public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, new[] { value }, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, new[] { value }, options);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public bool CompareTag(string tag) => gameObject.tag == tag;

		public T[] GetComponentsInChildren<T>() where T : Component =>
			gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;
	}

	public class Transform : Component
	{
		Vector3 local;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 eulerAngles { get; set; }
		public Vector3 localPosition { get => local; set => local = value; }

		public Vector3 position
		{
			// Only the parents' positions are added here; Unity also applies their rotation and
			// scale.
			get => parentTransform == null ? local : parentTransform.position + local;
			set => local = parentTransform == null ? value : value - parentTransform.position;
		}

		public Transform parent
		{
			get => parentTransform;
			set
			{
				var world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool useGravity = true;
		public float mass = 1;
		internal bool sleeping;
		public void AddForce(Vector3 force) => velocity += force * Time.deltaTime / mass;
		public void Sleep() => sleeping = true;
		public void WakeUp() => sleeping = false;
	}

	// an axis-aligned box centred on the object
	public class Collider : Component
	{
		/// <summary>
		/// Every collider here is a box aligned with the axes that ignores rotation, with its size
		/// set directly.
		/// </summary>
		public Vector3 size = Vector3.one;
		public bool isTrigger;
		internal float Low(int axis) => transform.position[axis] - size[axis] / 2;
		internal float High(int axis) => transform.position[axis] + size[axis] / 2;
	}

	public class Camera : Component
	{
		public float orthographicSize = 5;
		public static Camera main => Engine.Live().Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
		/// <summary>
		/// The camera is always orthographic and unrotated here, so a world unit is 720 / (2 *
		/// orthographicSize) pixels, which is 72 at the default 5.
		/// </summary>
		float PixelsPerUnit => Screen.height / (2 * orthographicSize);

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			var eye = transform.position;
			return new Vector3((point.x - eye.x) * PixelsPerUnit + Screen.width / 2f, (point.y - eye.y) * PixelsPerUnit + Screen.height / 2f, point.z - eye.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			var eye = transform.position;
			return new Vector3((point.x - Screen.width / 2f) / PixelsPerUnit + eye.x, (point.y - Screen.height / 2f) / PixelsPerUnit + eye.y, eye.z + point.z);
		}

		public Ray ScreenPointToRay(Vector3 point) => new Ray(ScreenToWorldPoint(new Vector3(point.x, point.y, 0)), Vector3.forward);
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth, endWidth;
		public void SetVertexCount(int count) => positions = new Vector3[count];
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class GUIText : Component
	{
		public string text = "";
		public Vector2 pixelOffset;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// loop is ignored, and isPlaying stays true until Stop, whereas Unity clears it when the
		/// clip ends.
		/// </summary>
		public void Play() { isPlaying = true; Engine.Sound(clip, volume, pitch); }
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip, float volumeScale) => Engine.Sound(clip, volume * volumeScale, pitch);
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public Vector3 rndVelocity;
		public void Emit(int count) => Engine.emitted[name] = Engine.emitted.GetValueOrDefault(name) + count;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider body, Collider trigger)> contacts = new HashSet<(Collider body, Collider trigger)>();

		static IEnumerable<Collider> Colliders(int layerMask) =>
			Engine.Live().Where(o => (layerMask & (1 << o.layer)) != 0).Select(o => o.GetComponent<Collider>()).Where(c => c != null);

		static bool Overlap(Collider a, Collider b) =>
			Enumerable.Range(0, 3).All(i => a.Low(i) < b.High(i) && b.Low(i) < a.High(i));

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (var box in Colliders(layerMask))
			{
				float near = 0, far = distance;
				bool inside = true;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					float o = ray.origin[i], d = ray.direction[i], low = box.Low(i), high = box.High(i);
					inside &= o >= low && o <= high;
					if (System.Math.Abs(d) < 1e-6f)
					{
						if (o < low || o > high) far = -1;
						continue;
					}
					float t1 = (low - o) / d, t2 = (high - o) / d;
					near = System.Math.Max(near, System.Math.Min(t1, t2));
					far = System.Math.Min(far, System.Math.Max(t1, t2));
				}
				if (!inside && near <= far && near < hit.distance)
					hit = new RaycastHit { distance = near, point = ray.origin + ray.direction * near, collider = box };
			}
			return hit.collider != null;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			Colliders(layerMask).Where(box =>
			{
				float distance = 0;
				for (int i = 0; i < 3; i++)
				{
					float nearest = Mathf.Clamp(position[i], box.Low(i), box.High(i)) - position[i];
					distance += nearest * nearest;
				}
				return distance <= radius * radius;
			}).ToArray();

		// one step: gravity, motion, the push out of static boxes, then trigger enters and exits
		internal static void Step(float dt)
		{
			var all = Colliders(-1).ToList();
			var blocks = all.Where(c => !c.isTrigger && c.GetComponent<Rigidbody>() == null).ToList();
			var now = new HashSet<(Collider body, Collider trigger)>();
			foreach (var body in Engine.Live().Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToList())
			{
				var t = body.transform;
				if (!body.sleeping)
				{
					if (body.useGravity) body.velocity += gravity * dt;
					t.position += body.velocity * dt;
					t.eulerAngles += body.angularVelocity * (dt * 180 / Mathf.PI);
				}
				var box = body.GetComponent<Collider>();
				if (box == null) continue;
				if (!box.isTrigger)
					foreach (var block in blocks.Where(b => Overlap(box, b))) PushOut(body, box, block);
				foreach (var trigger in all.Where(c => c.isTrigger && c.gameObject != body.gameObject && Overlap(box, c)))
					now.Add((box, trigger));
			}
			foreach (var (body, trigger) in now.Except(contacts))
			{
				body.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
				trigger.SendMessage("OnTriggerEnter", body, SendMessageOptions.DontRequireReceiver);
			}
			foreach (var (body, trigger) in contacts.Except(now).Where(p => all.Contains(p.body) && all.Contains(p.trigger)))
			{
				body.SendMessage("OnTriggerExit", trigger, SendMessageOptions.DontRequireReceiver);
				trigger.SendMessage("OnTriggerExit", body, SendMessageOptions.DontRequireReceiver);
			}
			contacts = now;
		}

		static void PushOut(Rigidbody body, Collider box, Collider block)
		{
			var gap = box.transform.position - block.transform.position;
			float overlapX = (box.size.x + block.size.x) / 2 - System.Math.Abs(gap.x);
			float overlapY = (box.size.y + block.size.y) / 2 - System.Math.Abs(gap.y);
			var v = body.velocity;
			if (overlapX < overlapY)
			{
				box.transform.position += Vector3.right * (overlapX * Mathf.Sign(gap.x));
				if (v.x * gap.x < 0) body.velocity = new Vector3(0, v.y, v.z);
			}
			else
			{
				box.transform.position += Vector3.up * (overlapY * Mathf.Sign(gap.y));
				if (v.y * gap.y < 0) body.velocity = new Vector3(v.x, 0, v.z);
				if (gap.y > 0) body.angularVelocity = Vector3.zero; // resting on the block, it stops turning
			}
		}
	}

	// The host's side of the engine: scenes, frames, input and what the frames showed.
	public static class Engine
	{
		const float frameTime = 1 / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(string name, System.Action build)> scenes = new List<(string, System.Action)>();
		internal static readonly List<Object> destroyed = new List<Object>();
		internal static int pending = -1;
		internal static bool building;
		static readonly Dictionary<(Type, string, string), MethodInfo> methods = new Dictionary<(Type, string, string), MethodInfo>();

		public static int scene { get; private set; } = -1;
		public static string sceneName => scenes[scene].name;
		public static int frame { get; private set; }
		public static HashSet<string> held => Input.held;

		// what the frames showed since the host last cleared it
		public static readonly List<(int frame, string what)> drawn = new List<(int, string)>();
		public static readonly List<string> sounds = new List<string>();
		public static readonly List<string> logs = new List<string>();
		public static readonly Dictionary<string, int> emitted = new Dictionary<string, int>();

		public static void AddScene(string name, System.Action build) => scenes.Add((name, build));

		public static void Clear()
		{
			drawn.Clear();
			sounds.Clear();
			logs.Clear();
			emitted.Clear();
		}

		// a builder's object that stays out of the scene, for Instantiate to copy
		public static GameObject MakePrefab(GameObject root)
		{
			root.prefab = true;
			foreach (var child in root.transform.children) MakePrefab(child.gameObject);
			return root;
		}

		public static void LoadLevel(int index)
		{
			pending = -1;
			foreach (var o in objects.Where(o => !Root(o).kept).ToList()) Unload(o);
			objects.RemoveAll(o => o.gone);
			scene = index;
			building = true;
			scenes[index].build();
			building = false;
			foreach (var o in objects.Where(o => o.active && !o.prefab).ToList()) Wake(o);
		}

		public static void Step()
		{
			frame++;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Physics.Step(Time.deltaTime);
			foreach (var b in Running()) if (b.awoken && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (var b in Running()) if (b.started && b.gameObject.active) Call(b, "Update");
			foreach (var b in Running()) if (b.started && b.gameObject.active) Call(b, "OnGUI");
			foreach (var o in destroyed.ToList()) Unload(o as GameObject ?? ((Component)o).gameObject);
			destroyed.Clear();
			objects.RemoveAll(o => o.gone);
			if (pending >= 0)
			{
				int index = pending;
				pending = -1;
				LoadLevel(index);
			}
			Input.before = new HashSet<string>(Input.held);
		}

		internal static IEnumerable<GameObject> Live() => objects.Where(o => !o.prefab && !o.gone && o.active);
		internal static IEnumerable<MonoBehaviour> Behaviours(GameObject o) => o.components.OfType<MonoBehaviour>().ToList();
		static List<MonoBehaviour> Running() => Live().SelectMany(Behaviours).ToList();
		internal static void Draw(string what) => drawn.Add((frame, what));
		internal static void Sound(AudioClip clip, float volume, float pitch) =>
			sounds.Add(string.Format(CultureInfo.InvariantCulture, "{0} volume {1:0.##} pitch {2:0.##}", clip?.name, volume, pitch));

		internal static GameObject Root(Object target)
		{
			var t = (target as GameObject ?? ((Component)target).gameObject).transform;
			while (t.parent != null) t = t.parent;
			return t.gameObject;
		}

		internal static void Wake(GameObject o)
		{
			foreach (var b in Behaviours(o))
			{
				if (!b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
				if (o.active) Call(b, "OnEnable");
			}
		}

		static void Unload(GameObject o)
		{
			if (o.gone) return;
			o.gone = true;
			foreach (var b in Behaviours(o).Where(b => b.awoken))
			{
				if (o.active) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			foreach (var child in o.transform.children) Unload(child.gameObject);
		}

		// calls the method of that name, public or private, that takes these arguments; false if there is none
		internal static bool Call(MonoBehaviour b, string name, params object[] args)
		{
			var key = (b.GetType(), name, string.Join(",", args.Select(a => a?.GetType().FullName)));
			if (!methods.TryGetValue(key, out var method))
			{
				for (var type = b.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
					method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length
							&& m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
				methods[key] = method;
			}
			if (method == null)
				return false;
			try
			{
				method.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + b.GetType().Name + "." + name
					+ e.InnerException.StackTrace?.Split('\n').FirstOrDefault());
			}
			return true;
		}

		internal static void Send(GameObject o, string name, object[] args, SendMessageOptions options)
		{
			if (!o.active) return;
			bool received = false;
			foreach (var b in Behaviours(o)) received |= Call(b, name, args);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver on " + o.name);
		}

		// Instantiate: copies the object and its children with their components, references inside pointing at the copies
		internal static Object Clone(Object original, Vector3? position)
		{
			var source = original as GameObject ?? ((Component)original).gameObject;
			var copies = new Dictionary<Object, Object>();
			bool wasBuilding = building;
			building = true;
			var copy = Copy(source, null, copies);
			building = wasBuilding;
			foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
				for (var type = pair.Key.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var value = field.GetValue(pair.Key);
						// Every field is copied, private ones too, whereas Unity's Instantiate
						// copies only serialized fields.
						field.SetValue(pair.Value, value is Object o && copies.TryGetValue(o, out var mapped) ? mapped : value);
					}
			copy.name = source.name + "(Clone)";
			if (position != null) copy.transform.position = position.Value;
			if (!building) Awaken(copy);
			return copies[original];
		}

		static void Awaken(GameObject o)
		{
			if (o.active) Wake(o);
			foreach (var child in o.transform.children.ToList()) Awaken(child.gameObject);
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.eulerAngles = source.transform.eulerAngles;
			foreach (var component in source.components.Where(c => !(c is Transform)))
				copies[component] = copy.AddComponent(component.GetType());
			foreach (var child in source.transform.children) Copy(child.gameObject, copy.transform, copies);
			return copy;
		}
	}
}

namespace UnityEngine.UI
{
	public class InputField : Component
	{
		public string text = "";
		public bool isFocused { get; private set; }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public void ActivateInputField() => isFocused = true;
		public void DeactivateInputField() => isFocused = false;

		public class SubmitEvent
		{
			readonly List<System.Action<string>> listeners = new List<System.Action<string>>();
			public void AddListener(System.Action<string> call) => listeners.Add(call);
			public void RemoveListener(System.Action<string> call) => listeners.Remove(call);
			public void Invoke(string text) { foreach (var call in listeners.ToList()) call(text); }
		}
	}
}
