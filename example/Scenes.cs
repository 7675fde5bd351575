// The example's scenes, built as the game's Unity scenes would be, for the build list
// 0 MainMenu, 1 an intro screen, 2 level 1, 3 level 2. Art and sounds are blank placeholders named after
// their fields. Both levels share one layout; the ground's top is at y -22, and the hero starts 94 from
// the side it comes in from.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.LoadLevel while Engine.building is set, so objects made here are
/// not woken as they are made; they all get Awake and OnEnable once the whole scene exists, so each
/// script can find the others.
/// </summary>
public static class Scenes
{
	// the level's switched parts, for the example to show
	public static readonly List<GameObject> watched = new List<GameObject>();
	static bool registered;

	public static void Register()
	{
		// Without this guard, a second call would add the four scenes again after the first four
		// and would set gravity again.
		if (registered) return;
		registered = true;
		Physics.gravity = new Vector3(0, -114, 0);
		Engine.AddScene("MainMenu", () =>
		{
			SoundObject();
			Add<MainMenu>(new GameObject("MainMenu"));
		});
		Engine.AddScene("Intro", () =>
		{
			SoundObject();
			var intro = new GameObject("Intro");
			Add<TildaThrough>(intro).nextLevel = 2;
			Add<ResetGame>(intro);
		});
		// The two levels share one layout and differ only in these Map fields; a null strCmd keeps
		// whatever value Map starts with.
		Engine.AddScene("Level1", () => Level(-1, 2, 2, 1, null));
		Engine.AddScene("Level2", () => Level(1, -1, 1, -1, "push#pull#burn"));
	}

	static void SoundObject() => Add<Sound>(new GameObject("Sound"));

	static void Level(int prevLevel, int nextLevel, int elevatorLevel, float startSide, string strCmd)
	{
		watched.Clear();
		SoundObject();
		// Scripts look these four managers up by name with GameObject.Find; Ship.Setup, for
		// example, finds "SpriteManagerEntities".
		foreach (var manager in new[] { "Entities", "Blips", "Props", "Buttons" })
			Add<SpriteManager>(new GameObject("SpriteManager" + manager));

		var map = Add<Map>(new GameObject("Map"));
		map.prevLevel = prevLevel;
		map.nextLevel = nextLevel;
		map.elevatorLevel = elevatorLevel;
		map.startSide = startSide;
		map.strCmd = strCmd ?? map.strCmd;
		// Each public ParticleEmitter field of Map gets its own object named after the field, so
		// the particle counts in Engine.emitted appear under the field names.
		foreach (var field in typeof(Map).GetFields().Where(f => f.FieldType == typeof(ParticleEmitter)))
			field.SetValue(map, Add<ParticleEmitter>(new GameObject(field.Name)));
		var beam = Prefab("Beam");
		map.prefabBeam = Add<Beam>(beam);
		map.prefabBeam.line = Add<LineRenderer>(beam);
		foreach (var field in typeof(Map).GetFields().Where(f => f.Name.StartsWith("prefabDebri")))
		{
			// Substring(6) drops the leading "prefab", so a field named prefabDebriX gets a prefab
			// object named DebriX.
			var debri = Prefab(field.Name.Substring(6));
			Add<Debri>(debri);
			field.SetValue(map, debri);
		}
		map.prefabExplosionWisp = Prefab("ExplosionWisp");
		Add<ExplosionWisp>(map.prefabExplosionWisp);
		map.prefabShipAlliedFighter = Prefab("Fighter");
		Add<Ship>(map.prefabShipAlliedFighter);
		// Program.Print lists every live collider on layer 15 as a ship, so copies of this fighter
		// show up there.
		map.prefabShipAlliedFighter.layer = 15;
		Box(map.prefabShipAlliedFighter, 6, 6, true);

		var playerObject = Place(new GameObject("Player"), 0, -1);
		var player = Add<Player>(playerObject);
		// The MainCamera tag lets Camera.main find this camera. As a child at local z -100, it
		// follows the player's x and y.
		var eye = new GameObject("Camera") { tag = "MainCamera" };
		eye.transform.parent = playerObject.transform;
		eye.transform.localPosition = new Vector3(0, 0, -100);
		player.mainCamera = Add<Camera>(eye);
		player.draggingLine = Add<LineRenderer>(new GameObject("DraggingLine"));
		var fire = Prefab("Fire");
		fire.tag = "DeathFire";
		Box(fire, 8, 16, true);
		player.prefabFire = Add<Fire>(fire);
		Add<GUIText>(new GameObject("Tooltip"));
		Add<InputField>(new GameObject("Console"));

		// Centre y -14 with height 16 puts the body's bottom at -22, on the ground's top; the
		// props below work the same way: -17 with height 10 also gives -22.
		Add<Character>(Body("PlayerCharacter", 10, -94, -14, 0, 6, 16));
		var guard = Body("Guard", 10, -28, -14, 0, 6, 16);
		Add<Character>(guard).evil = true;
		var enemy = Add<Enemy>(guard);
		enemy.movementRadius = 12;
		enemy.resetPosition = true;
		// Props sit at z 15, but boxes are 40 deep, so a prop spans z -5 to 35 and a z 0 body
		// spans -20 to 20; because Physics overlaps on all three axes, they still meet.
		Add<Prop>(Body("PotPlant", 9, -72, -17, 15, 10, 10));
		Add<Prop>(Body("Crate", 9, -8, -17, 15, 10, 10));

		// The two ground blocks leave a gap from x -62 to -44; that is the pit, with its floor
		// lower down and the acid zone filling it up to y -23.
		Block("Ground", 9, -140, -62, -42, -22);
		Block("Ground", 9, -44, 140, -42, -22);
		Block("PitFloor", 9, -62, -44, -80, -60);
		Zone("Acid", "DeathAcid", -62, -44, -60, -23);

		// SpikesZone, from x 2 to 18, is wider than the deadly part, from 6 to 14. Entering it
		// switches the Spikes trap, which in turn targets the death zone.
		var deathSpikes = Zone("DeathSpikes", "DeathSpikes", 6, 14, -22, -18);
		var spikes = Add<Trap>(Place(new GameObject("Spikes"), 10, -18));
		spikes.switchedOnTrigger = deathSpikes;
		Switch(Zone("SpikesZone", "Spikes", 2, 18, -22, -16), spikes.gameObject);

		// The door is a solid block on layer 9 that the pressure button's trap switches.
		var door = Block("Door", 9, 28, 32, -22, -10);
		Add<Trap>(door);
		var button = Add<Trap>(Place(new GameObject("PressureButton"), 24, -21));
		button.isButton = true;
		button.switchedOnTrigger = door;

		// Two triggers with the same bounds but different tags, so each sends its own enter event.
		Zone("ElevatorEnter", "ElevatorEnter", 66, 74, -22, -10);
		var elevator = Zone("Elevator", "Elevator", 66, 74, -22, -10);
		Add<Trap>(elevator).disableIfNoEnemies = true;

		var turret = Body("Turret", 0, 44, -18, 0, 6, 8);
		var gun = Add<Trap>(turret);
		gun.canFire = true;
		gun.raiseSelf = true;
		gun.raiseAmount = 4;
		gun.fireDirection = Vector3.right;
		gun.firePoint = Vector3.zero;
		Switch(Zone("TurretZone", "Turret", 50, 56, -22, -10), turret);
		// Parenting keeps the tripwire's world position and makes it move with the turret from
		// then on.
		Zone("LaserTrip", "DeathLaser", 58, 62, -6, -2).transform.parent = turret.transform;

		var alarm = Add<Trap>(Place(new GameObject("Alarm"), -40, 10));
		alarm.enableIfNoEnemies = true;
		alarm.switchedOn = true;

		var warpButton = Place(new GameObject("WarpButton") { layer = 16 }, -80, -54);
		// The box is only 1 deep, unlike the default 40.
		Box(warpButton, 24, 24, true, 1);
		Add<Button>(warpButton).type = ButtonType.BasicShip;

		Add<Bubbles>(new GameObject("Bubbles"));
		var background = new GameObject("Background");
		Add<MeshRenderer>(background);
		Add<ScrollingTexture>(background);
		watched.AddRange(new[] { deathSpikes, door, elevator, turret, alarm.gameObject, warpButton });
	}

	// adds the component, its empty clips, textures and materials filled with blanks named after their fields
	static T Add<T>(GameObject o) where T : Component
	{
		// GetFields with no flags returns public fields only, and only fields whose type is
		// exactly AudioClip, Texture or Material are filled. Each blank is named after its field,
		// so logged sounds show the field name.
		var component = o.AddComponent<T>();
		foreach (var field in typeof(T).GetFields().Where(f => f.FieldType == typeof(AudioClip) || f.FieldType == typeof(Texture) || f.FieldType == typeof(Material)))
		{
			var blank = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
			blank.name = field.Name;
			field.SetValue(component, blank);
		}
		return component;
	}

	/// <summary>
	/// A prefab is left out of Live(), so it never runs or collides; Instantiate copies it into the
	/// scene.
	/// </summary>
	static GameObject Prefab(string name) => Engine.MakePrefab(new GameObject(name));

	static GameObject Place(GameObject o, float x, float y, float z = 0)
	{
		o.transform.position = new Vector3(x, y, z);
		return o;
	}

	/// <summary>
	/// The default depth of 40 lets boxes at different z overlap, since Overlap tests the z axis
	/// too.
	/// </summary>
	static Collider Box(GameObject o, float width, float height, bool trigger, float depth = 40)
	{
		var box = o.AddComponent<Collider>();
		box.size = new Vector3(width, height, depth);
		box.isTrigger = trigger;
		return box;
	}

	static GameObject Body(string name, int layer, float x, float y, float z, float width, float height)
	{
		var o = Place(new GameObject(name) { layer = layer }, x, y, z);
		o.AddComponent<Rigidbody>();
		Box(o, width, height, false);
		return o;
	}

	static GameObject Block(string name, int layer, float left, float right, float bottom, float top)
	{
		// The centre and size come from the edges. For example, Ground from -140 to -62 and -42 to
		// -22 is centred at (-101, -32), 78 wide and 20 high, 100 deep.
		var o = Place(new GameObject(name) { layer = layer }, (left + right) / 2, (bottom + top) / 2);
		Box(o, right - left, top - bottom, false, 100);
		return o;
	}

	static GameObject Zone(string name, string tag, float left, float right, float bottom, float top)
	{
		// A Zone is a layer-0 block turned into a trigger and tagged, so bodies pass through it
		// and only get enter and exit messages.
		var o = Block(name, 0, left, right, bottom, top);
		o.tag = tag;
		o.GetComponent<Collider>().isTrigger = true;
		return o;
	}

	// a trigger zone that passes its switch on to the target
	static void Switch(GameObject zone, GameObject target)
	{
		var trap = Add<Trap>(zone);
		trap.isTrigger = true;
		trap.switchedOnTrigger = target;
	}
}
