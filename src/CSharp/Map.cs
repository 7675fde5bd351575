/*
 * Scene-level hub whose static members let other scripts reach one live Map without holding a
 * reference: characters and props register themselves here, and their name, dead flag, position
 * and rotation are copied into a static per-level store that outlives scene loads. Level changes
 * save the current level's objects, change levelNum, write it to PlayerPrefs and load scene
 * levelNum+1. Objects that register after a non-reset load take back their saved state. Enemy
 * deaths are counted to switch traps, and a player death starts the fail countdown. Static effect,
 * explosion and ship-spawn helpers all go through the stored instance, so a Map must have run
 * Awake in the loaded scene first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Map : MonoBehaviour
{
	/// <summary>
	/// Rebuilt empty in every Awake, so only objects registered in the current scene are listed.
	/// </summary>
	public static List<Prop> props;
	public static List<Character> characters;
	/// <summary>
	/// Static, so it survives scene loads; indexed by levelNum and created once with 60 empty
	/// slots.
	/// </summary>
	private static List<LevelData> levelData;
	/// <summary>
	/// The Map that ran Awake last; every static helper dereferences it.
	/// </summary>
	private static Map instance;

	public ParticleEmitter particlesStars;
	public ParticleEmitter particlesSparks;
	public ParticleEmitter particlesBubbles;
	public ParticleEmitter particlesSmoke;
	public ParticleEmitter particlesSmokePuffs;
	public ParticleEmitter particlesBubblesBig;
	public ParticleEmitter particlesElectric;
	public ParticleEmitter particlesElectricSpray;
	public ParticleEmitter particlesPlasma;
	public ParticleEmitter particlesPlasmaSpray;
	public ParticleEmitter particlesWarp;
	public ParticleEmitter particlesBloodPixel;
	public ParticleEmitter particlesWarpSparks;
	/// <summary>
	/// Taken from the inspector, or else looked up by object name in Awake.
	/// </summary>
	public ParticleEmitter particlesBeam;

	/// <summary>
	/// Looked up by object name in Awake; the entities manager is passed to each debris piece
	/// spawned by Explosion.
	/// </summary>
	private SpriteManager spriteManagerEntities;
	private SpriteManager spriteManagerBlips;

	/// <summary>
	/// Instantiated by SpawnShip, which sends each new copy a "Setup" message.
	/// </summary>
	public GameObject prefabShipAlliedBomber;
	public GameObject prefabShipAlliedFighter;
	public GameObject prefabShipAlliedGunShip;
	public GameObject prefabShipAlliedBattleShip;
	public GameObject prefabShipAlliedBattleFortress;
	public GameObject prefabShipAxisFighter;
	public GameObject prefabShipAxisBomber;
	public GameObject prefabShipAxisBigBomber;
	public GameObject prefabShipAxisGunShip;
	public GameObject prefabShipAxisBattleShip;
	public GameObject prefabShipAxisBattleFortress;
	public GameObject prefabShipAxisDeathstar;
	public Beam prefabBeam;
	public GameObject prefabBlip;
	public Transform radar;

	/// <summary>
	/// Explosion picks one of each pair with a 50/50 roll per debris piece.
	/// </summary>
	public GameObject prefabDebriGoodShip1;
	public GameObject prefabDebriGoodShip2;
	public GameObject prefabDebriEvilShip1;
	public GameObject prefabDebriEvilShip2;
	public GameObject prefabExplosionWisp;

	/// <summary>
	/// Target level numbers for the transition methods; a negative value makes that transition
	/// return false without saving or loading. The scene loaded is the level number plus one, so
	/// level 2 loads build index 3.
	/// </summary>
	public int nextLevel = 2;
	public int prevLevel = 1;
	public int elevatorLevel = 1;
	/// <summary>
	/// True means objects keep their scene-authored state; the Next, Previous, Elevator and Goto
	/// transitions clear it so newly registered enemies and props take saved state. Only ResetLevel
	/// sets it back.
	/// </summary>
	private static bool resetLevel = true;
	/// <summary>
	/// Current level; it indexes levelData, is mirrored into PlayerPrefs under "_CUR_LEVEL_NUM" and
	/// is one less than the scene build index.
	/// </summary>
	private static int levelNum = 1;
	/// <summary>
	/// Copied into playerStartSide in Awake only when nonzero and on a fresh start; the player
	/// spawns at x = side * 94, so -1 gives x = -94.
	/// </summary>
	public float startSide = 0;
	private static float playerStartSide;
	/// <summary>
	/// Zeroed in Awake, raised for each evil character added and lowered for each evil death.
	/// </summary>
	public static int enemyCount;
	/// <summary>
	/// Seconds between a player death and showingFailScreen turning true; it is an instance field,
	/// so each new scene's Map starts again at 2.
	/// </summary>
	private float failCountDown = 2.0f;
	/// <summary>
	/// Handed out unchanged by GetCMD.
	/// </summary>
	public string strCmd = "push#pull#swap#attack#burn";
	private static LayerMask shipsLayer;
	public bool checkFrameRate;
	public GUIText infoText;
	public bool spawnStars;

	/// <summary>
	/// Set by CharacterDeath when a non-evil character dies; Update then runs the fail countdown.
	/// </summary>
	public static bool failed;
	public static bool showingFailScreen;

	/// <summary>
	/// Runs before Start, so the fresh lists and instance exist before Start and the per-frame code
	/// run.
	/// </summary>
	void Awake () 
	{
		Math.SetupLookupTables();
		instance = this;
		failed = false;
		showingFailScreen = false;

		// New lists each load, so references to objects from the previous scene are dropped before
		// registrations begin.
		props = new List<Prop>();	
		characters = new List<Character>();
		// Only the first Map to wake creates the store; later scenes keep the saved snapshots.
		if(levelData == null)
		{
			ResetLevelData();
		}
		
		// On a transition, PreviousLevel or NextLevel has already chosen the entry side, so the
		// scene's startSide must not overwrite it.
		if(startSide != 0 && resetLevel)
		{
			playerStartSide = startSide;
		}
		
		enemyCount = 0;
		// GameObject.Find returns null when no object has this name, so the next line would throw;
		// the scene must contain both managers.
		GameObject manager = GameObject.Find("SpriteManagerEntities");
		spriteManagerEntities = manager.GetComponent(typeof(SpriteManager)) as SpriteManager;
		manager = GameObject.Find("SpriteManagerBlips");
		spriteManagerBlips = manager.GetComponent(typeof(SpriteManager)) as SpriteManager;
		

		if(particlesBeam == null)
		{
			manager = GameObject.Find("ParticlesBeam");
			particlesBeam =  manager.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		}
	}
	
	void Start ()
	{
		// Time.timeScale persists across scene loads in Unity, so every level starts at normal
		// speed.
		Time.timeScale = 1; 
		Sound.AdjustPitch();

		// Bit 15 gives mask value 32768, which selects layer 15 only.
		shipsLayer = 1 << 15;
		// The star field is filled at once with 200 particles from the point (0, 10, 20).
		if(spawnStars)
		{
			particlesStars.emit = true;
			particlesStars.transform.position = Vector3.up * 10 + Vector3.forward * 20;
			particlesStars.Emit(200);
		}
		else particlesStars.emit = false;
	}
	
	void Update ()
	{
		float deltaTime = Time.deltaTime; 
		if(checkFrameRate && infoText != null)
		{
			 // With timeScale 1 and a smoothed frame time of 0.02 s, this shows "framerate 50".
			 infoText.text = "framerate " + Mathf.Round(1.0f / Time.smoothDeltaTime * Time.timeScale);
		}

		// Counts down by real frame time after failure; the flag is only raised, and Awake of the
		// next scene clears it.
		if(failed)
		{
			if(failCountDown > 0) failCountDown -= deltaTime;
			else showingFailScreen = true;
		}
	}

	/// <summary>
	/// Lays a trail along the segment from start to end, then spawns a Beam object and a
	/// 25-particle burst at the end. Trail length uses only the x difference: start.x 0 and end.x
	/// 10 give 30 particles at steps of 1/30. Equal x gives zero particles, and the loop then never
	/// divides.
	/// </summary>
	public static void DrawBeam(Vector3 start, Vector3 end)
	{
		int length = (int)(Mathf.Abs(start.x - end.x) * 3);
		// Tight spread for the trail; the burst below widens it to 11, and the emitter stays that
		// way for later Beam() calls.
		instance.particlesBeam.rndVelocity = new Vector3(3,3,0);
		for(int i = 0; i < length; i ++)
		{
			float pos = (float)i / length;
			instance.particlesBeam.transform.position = start * (1-pos) + end * pos;
			instance.particlesBeam.Emit(1);
		}
		Beam beam = (Beam)Instantiate(instance.prefabBeam);
		beam.Setup(start,end);

		instance.particlesBeam.rndVelocity = new Vector3(11,11,0);
		instance.particlesBeam.transform.position = end;
		instance.particlesBeam.Emit(25);
	}

	/// <summary>
	/// Slots 0 to 59 exist, so SaveLevelData needs levelNum below 60 or the indexer throws.
	/// </summary>
	public static void ResetLevelData()
	{
		levelData = new List<LevelData>();
		for(int i = 0; i < 60; i ++)
		{
			levelData.Add(new LevelData());
		}
	}

	/// <summary>
	/// Replaces the current level's slot with a snapshot of every registered character and prop.
	/// Transition methods call it before changing levelNum, so the data lands under the level being
	/// left. Entries are matched back by GameObject name only.
	/// </summary>
	private static void SaveLevelData()
	{
		levelData[levelNum] = new LevelData();
		for(int i = 0; i < characters.Count; i ++)
		{
			levelData[levelNum].characters.Add(new LevelObject(
					characters[i].gameObject.name,
					characters[i].dead,
					characters[i].transform.position,
					characters[i].transform.eulerAngles
				));
		}
		
		for(int i = 0; i < props.Count; i ++)
		{
			levelData[levelNum].props.Add(new LevelObject(
					props[i].gameObject.name,
					props[i].dead,
					props[i].transform.position,
					props[i].transform.eulerAngles
				));
		}
	}
	
	private static void ReportScore(long score, string leaderboardID)
	{
	}

	
	/// <summary>
	/// Reloads the current level with saved data ignored; playerStartSide is left as the last
	/// transition set it.
	/// </summary>
	public static void ResetLevel()
	{
		resetLevel = true;
		PlayerPrefs.SetInt("_CUR_LEVEL_NUM", levelNum );

		Application.LoadLevel(levelNum+1);
	}
	
	/// <summary>
	/// Reads the level from PlayerPrefs (1 when absent, loading scene 2) and does not touch
	/// resetLevel, so after a transition the retried scene still applies saved state. The log
	/// prints the static levelNum, not the loaded number.
	/// </summary>
	public static void ReTryLevel()
	{
		int numb = PlayerPrefs.GetInt("_CUR_LEVEL_NUM", 1);
		Debug.Log(levelNum);
		Application.LoadLevel(numb + 1);
	}
	
	/// <summary>
	/// Save, switch and load happen only when prevLevel is not negative. Going back puts the player
	/// on the positive side, x = 94, while NextLevel and ElevatorLevel use x = -94.
	/// </summary>
	public static bool PreviousLevel()
	{
		if(instance.prevLevel >= 0)
		{
			SaveLevelData();
			levelNum = instance.prevLevel;
			playerStartSide = 1;
		}
		else return false;

		resetLevel = false;
		PlayerPrefs.SetInt("_CUR_LEVEL_NUM", levelNum );

		Application.LoadLevel(levelNum+1);
		return true;
	}
	
	/// <summary>
	/// Reads the field from the Map of the current scene.
	/// </summary>
	public static string GetCMD()
	{
		return instance.strCmd;
	}
	
	/// <summary>
	/// Same flow as PreviousLevel, but the player enters at x = -94.
	/// </summary>
	public static bool NextLevel()
	{
		if(instance.nextLevel >= 0)
		{
			SaveLevelData();
			levelNum = instance.nextLevel;
			playerStartSide = -1;
		}
		else return false;

		resetLevel = false;
		PlayerPrefs.SetInt("_CUR_LEVEL_NUM", levelNum );

		Application.LoadLevel(levelNum+1);
		return true;
	}
	
	/// <summary>
	/// Same flow as NextLevel, using elevatorLevel as the target.
	/// </summary>
	public static bool ElevatorLevel()
	{
		if(instance.elevatorLevel >= 0)
		{
			SaveLevelData();
			levelNum = instance.elevatorLevel;
			playerStartSide = -1;
		}
		else return false;

		resetLevel = false;
		PlayerPrefs.SetInt("_CUR_LEVEL_NUM", levelNum );

		Application.LoadLevel(levelNum+1);
		return true;
	}
	
	/// <summary>
	/// No check on num and no change to playerStartSide; saving still goes to the level being left.
	/// </summary>
	public static void GotoLevel(int num)
	{
		SaveLevelData();
		levelNum = num;
		resetLevel = false;
		PlayerPrefs.SetInt("_CUR_LEVEL_NUM", levelNum );

		Application.LoadLevel(levelNum+1);
	}

	/// <summary>
	/// The non-evil character becomes the player and is always placed at (playerStartSide * 94,
	/// -14, 0), even on a fresh start, and is never matched against saved data. An evil character
	/// is counted first and then restored only when resetLevel is false.
	/// </summary>
	public static void AddCharacter(Character character)
	{
		characters.Add(character);
		if(!character.evil)
		{
			Player.playerCharacter = character;
			character.transform.position = new Vector3(playerStartSide * 94, -14, 0);
		}
		else
		{
			enemyCount ++;
			if(!resetLevel) 
			{
				instance.AdjustCharacterToSavedData(character);
			}
		}
	}

	/// <summary>
	/// When the count of evil characters falls to zero or below, every Trap flagged
	/// enableIfNoEnemies is switched off. Any non-evil death marks the level failed.
	/// </summary>
	public static void CharacterDeath(Character character)
	{
		if(character.evil) 
		{
			enemyCount --;
			if(enemyCount <= 0) 
			{
				Trap[] traps = FindObjectsOfType(typeof(Trap)) as Trap[];
				for(int i = 0; i < traps.Length; i ++)
				{
					if(traps[i].enableIfNoEnemies) traps[i].Switch(false);
				}
			}
		}
		else
		{
			failed = true;
		}
	}

	/// <summary>
	/// Only x distance counts. A call at x = 10 reaches evil characters with x strictly between -40
	/// and 60. DontRequireReceiver keeps characters without an Investigate handler from raising an
	/// error.
	/// </summary>
	public static void SendAIToInvestigate(Vector3 position)
	{
		for(int i = 0; i < characters.Count; i ++)
		{
			if(characters[i].evil)
			{
				if(Mathf.Abs(characters[i].transform.position.x - position.x) < 50) 
					characters[i].SendMessage("Investigate", position, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Does not change enemyCount; only CharacterDeath does.
	/// </summary>
	public static void RemoveCharacter(Character character)
	{
		characters.Remove(character);
	}

	/// <summary>
	/// Saved state is applied at once when arriving by a transition.
	/// </summary>
	public static void AddProp(Prop prop)
	{
		props.Add(prop);
		if(!resetLevel) instance.AdjustPropToSavedData(prop);
	}

	public static void RemoveProp(Prop prop)
	{
		props.Remove(prop);
	}

	/// <summary>
	/// Linear scan by name of the current level's snapshot; if several entries share the name, each
	/// is applied in order and the last wins. The Count check keeps a levelNum beyond the store
	/// from indexing out of range.
	/// </summary>
	private void AdjustCharacterToSavedData(Character character)
	{
		if(levelData.Count > levelNum)
		{
			for(int i = 0; i < levelData[levelNum].characters.Count; i ++)
			{
				if(levelData[levelNum].characters[i].name == character.gameObject.name)
				{
					character.transform.position = levelData[levelNum].characters[i].position;
					character.transform.eulerAngles = levelData[levelNum].characters[i].rotation;
					character.dead = levelData[levelNum].characters[i].dead;
				}
			}
		}
	}

	/// <summary>
	/// Same name-matched restore as for characters, with debug logging of each entry examined.
	/// </summary>
	private void AdjustPropToSavedData(Prop prop)
	{
		Debug.Log("adjust prop " + prop.gameObject.name);
		if(levelData.Count > levelNum)
		{
			Debug.Log("level data! " + levelData[levelNum].props.Count);
			for(int i = 0; i < levelData[levelNum].props.Count; i ++)
			{
				Debug.Log("adjust PROP "+levelData[levelNum].props[i].name);
				if(levelData[levelNum].props[i].name == prop.gameObject.name)
				{
					prop.transform.position = levelData[levelNum].props[i].position;
					prop.transform.eulerAngles = levelData[levelNum].props[i].rotation;
					prop.dead = levelData[levelNum].props[i].dead;
				}
			}
		}
	}
	
	/// <summary>
	/// The threshold is compared with squared distance: magnitude² / 100, capped at 2500
	/// (5000000/2000 in integer math), so radius is magnitude / 10 up to 50. Magnitude 400 gives
	/// 1600, a radius of 40. The push is the raw offset times force, so it grows with distance from
	/// the centre.
	/// </summary>
	public static void Blast(Vector3 pos, float magnitude, float force)
	{
		float max = Mathf.Clamp(magnitude * magnitude / 100, 0, 5000000/2000);
		
		for(int i = 0; i < props.Count; i ++)
		{
			Vector3 dist = props[i].transform.position - pos;
			float mag = dist.sqrMagnitude;
			if(mag < max)
			{
				// Plain SendMessage requires a receiver, so each prop in range needs a Knock
				// handler or Unity logs an error.
				props[i].SendMessage("Knock", dist * force);
			}
		}
	}
	
	/// <summary>
	/// Each branch moves the shared emitters to pos before emitting; an ExplosionType with no
	/// branch does nothing.
	/// </summary>
	public static void Explosion(Vector3 pos, float magnitude, ExplosionType type)
	{
		if(type == ExplosionType.GoodShip || type == ExplosionType.EvilShip)
		{
			float angle = UnityEngine.Random.value * Mathf.PI;
			// Random.Range with int bounds excludes the maximum, so 2 or 3 pieces; over 300 adds
			// one and over 600 adds two, so magnitude 700 gives 4 or 5.
			int count = UnityEngine.Random.Range(2,4);
			if(magnitude > 300) 
			{
				if(magnitude > 600) count += 2;
				else count ++;
			}
			for(int i = 0; i < count; i ++)
			{
				// Pieces are spread evenly around a radius-2 circle starting from a random angle
				// in [0, π). Each is placed 0 to 4 units out along its offset, and the offset is
				// also passed to Debri.Setup.
				Vector3 offset = Math.Point3OnCircle(angle + Math.PI2/ count* i, 2);
				GameObject debri;
				if(type == ExplosionType.GoodShip)
				{
					if(UnityEngine.Random.value < 0.5f) debri = (GameObject)Instantiate(instance.prefabDebriGoodShip1, pos+offset * UnityEngine.Random.value * 2, Quaternion.identity);
					else debri = (GameObject)Instantiate(instance.prefabDebriGoodShip2, pos+offset * UnityEngine.Random.value * 2, Quaternion.identity);
				}
				else
				{
					if(UnityEngine.Random.value < 0.5f) debri = (GameObject)Instantiate(instance.prefabDebriEvilShip1, pos+offset * UnityEngine.Random.value * 2, Quaternion.identity);
					else debri = (GameObject)Instantiate(instance.prefabDebriEvilShip2, pos+offset * UnityEngine.Random.value * 2, Quaternion.identity);
				}
				
				(debri.GetComponent(typeof(Debri)) as Debri).Setup(instance.spriteManagerEntities, instance.particlesSmokePuffs, 0.04f, 2, 3, offset);
			}
			instance.particlesBubblesBig.transform.position = pos;
			// Burst sizes scale with magnitude: 320 gives 20 big bubbles, 32 smoke and 26 bubbles.
			instance.particlesBubblesBig.Emit((int)(magnitude / 16));
			
			instance.particlesSmoke.transform.position = pos;
			instance.particlesSmoke.Emit((int)(magnitude / 10));
			
			instance.particlesBubbles.transform.position = pos;
			instance.particlesBubbles.Emit((int)(magnitude / 12));
			
			Blast(pos, magnitude, magnitude * 10);
			
			// 2 or 3 wisps, plus 3 when magnitude exceeds 500.
			count = UnityEngine.Random.Range(2, 4);
			if(magnitude > 500) count += 3;
			for(int i = 0; i < count; i ++)
			{
				// The base angle advances by π before each wisp, on top of the even spacing, so
				// wisps start opposite the debris pattern and keep flipping.
				angle += Mathf.PI;
				Vector3 offset = Math.Point3OnCircle(angle + 
					Math.PI2/ count* i, 2);
				
				GameObject wisp = (GameObject)Instantiate(
					instance.prefabExplosionWisp, 
					pos+offset * UnityEngine.Random.value * 2, 
					Quaternion.identity);
				
				(wisp.GetComponent(typeof(ExplosionWisp)) as ExplosionWisp).Setup(instance.particlesSmoke, 0.04f, 2, 0.5f, offset, 1);
			}
			
			
			Sound.PlaySound(SoundType.Explode, 0.6f);
		}
		else if(type == ExplosionType.Acid)
		{
			instance.particlesElectric.transform.position = pos;
			instance.particlesElectric.Emit(12);
			
			instance.particlesElectricSpray.transform.position = pos;
			instance.particlesElectricSpray.Emit(6);
			
			instance.particlesSmokePuffs.transform.position = pos;
			instance.particlesSmokePuffs.Emit(24);


			Sound.PlaySound(SoundType.Hit, 0.2f);
		}
		else if(type == ExplosionType.LaserBig)
		{
			instance.particlesElectric.transform.position = pos;
			instance.particlesElectric.Emit(12);
			
			instance.particlesElectricSpray.transform.position = pos;
			instance.particlesElectricSpray.Emit(36);
			
			instance.particlesSmokePuffs.transform.position = pos;
			instance.particlesSmokePuffs.Emit(24);
			Sound.PlaySound(SoundType.Hit, 0.3f);
		}
		else if(type == ExplosionType.Missle)
		{
			instance.particlesPlasma.transform.position = pos;
			instance.particlesPlasma.Emit(12);
			
			instance.particlesPlasmaSpray.transform.position = pos;
			instance.particlesPlasmaSpray.Emit(12);
			
			instance.particlesSmokePuffs.transform.position = pos;
			instance.particlesSmokePuffs.Emit(32);
			Sound.PlaySound(SoundType.Hit, 0.4f);
		}
		else if(type == ExplosionType.PhotonTorpedo)
		{
			instance.particlesPlasma.transform.position = pos;
			instance.particlesPlasma.Emit(12);
			
			instance.particlesPlasmaSpray.transform.position = pos;
			instance.particlesPlasmaSpray.Emit(32);
			
			instance.particlesSmokePuffs.transform.position = pos;
			instance.particlesSmokePuffs.Emit(32);
			
			instance.particlesBubblesBig.transform.position = pos;
			instance.particlesBubblesBig.Emit(6);
			
			// Fixed blast: squared radius 1600, so props within 40 units are knocked with force
			// 4000.
			Blast(pos, 400, 4000);
			
			Sound.PlaySound(SoundType.Explode, 0.4f);
		}
		else if(type == ExplosionType.DeathStar)
		{
			instance.particlesSparks.transform.position = pos;
			instance.particlesSparks.Emit(32);
			
			instance.particlesBubblesBig.transform.position = pos;
			instance.particlesBubblesBig.Emit(40);
			
			instance.particlesPlasmaSpray.transform.position = pos;
			instance.particlesPlasmaSpray.Emit(60);
			
			Sound.PlaySound(SoundType.Explode, 1.1f);
		}
	}
	
	/// <summary>
	/// Float amounts are truncated by the cast, so 2.9 emits 2 particles.
	/// </summary>
	public static void Sparks(Vector3 pos, float amount)
	{
		instance.particlesSparks.transform.position = pos;
		instance.particlesSparks.Emit((int)amount);
	}
	
	public static void Beam(Vector3 pos, float amount)
	{
		instance.particlesBeam.transform.position = pos;
		instance.particlesBeam.Emit((int)amount);
	}
	
	public static void FireSparks(Vector3 pos, float amount)
	{
		instance.particlesPlasma.transform.position = pos;
		instance.particlesPlasma.Emit((int)amount);
	}
	
	public static void Smoke(Vector3 pos, float amount)
	{
		instance.particlesSmokePuffs.transform.position = pos;
		instance.particlesSmokePuffs.Emit((int)amount);
	}
	public static void SmokeBig(Vector3 pos, float amount)
	{
		instance.particlesSmoke.transform.position = pos;
		instance.particlesSmoke.Emit((int)amount);
	}
	public static void Particles(Vector3 pos, float amount)
	{
		instance.particlesPlasmaSpray.transform.position = pos;
		instance.particlesPlasmaSpray.Emit((int)amount);
	}
	public static void Electric(Vector3 pos, float amount)
	{
		instance.particlesElectric.transform.position = pos;
		instance.particlesElectric.Emit((int)amount);
	}
	
	/// <summary>
	/// Unlike the float helpers above, the count is passed through unchanged.
	/// </summary>
	public static void Warp(Vector3 pos, int amount)
	{
		instance.particlesWarp.transform.position = pos;
		instance.particlesWarp.Emit(amount);
	}
	public static void Blood(Vector3 pos, int amount)
	{
		instance.particlesWarp.transform.position = pos;
		instance.particlesWarp.Emit(amount);
	}
	public static void BloodPixels(Vector3 pos, int amount)
	{
		instance.particlesBloodPixel.transform.position = pos;
		instance.particlesBloodPixel.Emit(amount);
	}
	public static void WarpSparks(Vector3 pos, int amount)
	{
		instance.particlesWarpSparks.transform.position = pos;
		instance.particlesWarpSparks.Emit(amount);
	}
	
	public static void Bubbles(Vector3 pos, int amount)
	{
		instance.particlesBubbles.transform.position = pos;
		instance.particlesBubbles.Emit(amount);
	}
	
	public static void BubblesBig(Vector3 pos, int amount)
	{
		instance.particlesBubblesBig.transform.position = pos;
		instance.particlesBubblesBig.Emit(amount);
	}

	/// <summary>
	/// Instantiates the matching prefab at pos, sends it "Setup", which must have a receiver, and
	/// emits a warp burst sized to the ship, from 14 for an axis fighter to 70 for the deathstar.
	/// ShipType values without a branch spawn nothing.
	/// </summary>
	public static void SpawnShip(ShipType type, Vector3 pos)
	{
		if(type == ShipType.AlliedBattleShip)
		{
			GameObject battleship = (GameObject)Instantiate(instance.prefabShipAlliedBattleShip, pos,  Quaternion.identity);
			battleship.SendMessage("Setup");
			Warp(pos, 30);
		}
		else if(type == ShipType.AlliedMissileCarrier)
		{
			GameObject bomber = (GameObject)Instantiate(instance.prefabShipAlliedBomber, pos, Quaternion.identity);
			bomber.SendMessage("Setup");
			Warp(pos, 20);
		}
		else if(type == ShipType.AlliedGunShip)
		{
			GameObject gunship = (GameObject)Instantiate(instance.prefabShipAlliedGunShip, pos, Quaternion.identity);
			gunship.SendMessage("Setup");
			Warp(pos, 20);
		}
		else if(type == ShipType.AlliedFighter)
		{
			GameObject fighter = (GameObject)Instantiate(instance.prefabShipAlliedFighter, pos, Quaternion.identity);
			fighter.SendMessage("Setup");
			Warp(pos, 15);
		}
		else if(type == ShipType.AxisFighter)
		{
			GameObject axisFighter = (GameObject)Instantiate(instance.prefabShipAxisFighter, pos, Quaternion.identity);
			axisFighter.SendMessage("Setup");
			Warp(pos, 14);
		}
		else if(type == ShipType.AxisGunShip)
		{
			GameObject gunship = (GameObject)Instantiate(instance.prefabShipAxisGunShip, pos, Quaternion.identity);
			gunship.SendMessage("Setup");
			Warp(pos, 20);
		}
		else if(type == ShipType.AxisBomber)
		{
			GameObject bomber = (GameObject)Instantiate(instance.prefabShipAxisBomber, pos, Quaternion.identity);
			bomber.SendMessage("Setup");
			Warp(pos, 20);
		}
		else if(type == ShipType.AxisBigBomber)
		{
			GameObject bigBomber = (GameObject)Instantiate(instance.prefabShipAxisBigBomber, pos, Quaternion.identity);
			bigBomber.SendMessage("Setup");
			Warp(pos, 27);
		}
		else if(type == ShipType.AxisBattleShip)
		{
			GameObject battleship = (GameObject)Instantiate(instance.prefabShipAxisBattleShip, pos, Quaternion.identity);
			battleship.SendMessage("Setup");
			Warp(pos, 32);
		}
		else if(type == ShipType.AxisBattleFortress)
		{
			GameObject fortress = (GameObject)Instantiate(instance.prefabShipAxisBattleFortress, pos, Quaternion.identity);
			fortress.SendMessage("Setup");
			Warp(pos, 50);
		}
		else if(type == ShipType.AxisDeathstar)
		{
			GameObject deathstar = (GameObject)Instantiate(instance.prefabShipAxisDeathstar, pos, Quaternion.identity);
			deathstar.SendMessage("Setup");
			Warp(pos, 70);
		}
	}

	/// <summary>
	/// Chooses a fixed formation by danger tier; negative values fall into the first tier. The last
	/// branch covers 12 and above, so every integer spawns ships and ends with the same sound.
	/// </summary>
	private void SpawnEnemies(int danger, Vector3 pos)
	{
		
		if(danger < 1) 
		{
			// Ships sit on the line x + y = 6 and its mirror. With a = 2, the fighters go to (2,
			// 4) and (-4, -2) from pos.
			float angle = UnityEngine.Random.value * 6;
			float angle2 = 6 - angle;
			SpawnShip(ShipType.AxisFighter, pos + new Vector3(angle, angle2));
			SpawnShip(ShipType.AxisFighter, pos + new Vector3(-angle2, -angle));
		}
		else if(danger < 2) 
		{
			float angle = UnityEngine.Random.value * 7;
			float angle2 = 6 - angle;
			SpawnShip(ShipType.AxisFighter, pos + new Vector3(angle, angle2));
			SpawnShip(ShipType.AxisFighter, pos + new Vector3(-angle2, -angle));
			SpawnShip(ShipType.AxisFighter, pos + new Vector3(angle2, angle));
		}
		else if(danger < 3) 
		{
			float angle = UnityEngine.Random.value * 8;
			float angle2 = 6 - angle;
			SpawnShip(ShipType.AxisGunShip, pos + new Vector3(angle, angle2));
			SpawnShip(ShipType.AxisGunShip, pos + new Vector3(-angle2, -angle));
			SpawnShip(ShipType.AxisGunShip, pos + new Vector3(angle2, angle));
		}
		else if(danger < 4) 
		{
			float angle = UnityEngine.Random.value * 9;
			float angle2 = 6 - angle;
			SpawnShip(ShipType.AxisBomber, pos + new Vector3(angle, angle2));
			SpawnShip(ShipType.AxisBigBomber, pos + new Vector3(-angle2, -angle));
			SpawnShip(ShipType.AxisFighter, pos + new Vector3(angle2, angle));
			SpawnShip(ShipType.AxisFighter, pos + new Vector3(-angle, -angle2));
		}
		else if(danger < 5) 
		{
			// From tier 4 up, ships sit on a circle from a random start angle, placed at fractions
			// of a full turn. Here five are spaced 0.2 apart at radius 12.
			float angle = Math.PI2 * UnityEngine.Random.value;
			
			Vector3 point = Math.Point3OnCircle(angle , 12);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.2f, 12);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.4f, 12);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.6f, 12);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.8f, 12);
			SpawnShip(ShipType.AxisFighter, pos + point);
		}
		
		else if(danger < 6) 
		{
			float angle = Math.PI2 * UnityEngine.Random.value;
			
			Vector3 point = Math.Point3OnCircle(angle , 12);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			// Fractions 0, 0.33 and 0.7 give slightly uneven spacing of the three battleships.
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.33f, 12);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.7f, 12);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
		}
		else if(danger < 7) 
		{
			float angle = Math.PI2 * UnityEngine.Random.value;
			
			// Thirteen ships at radius 60; steps are 0.08 until 0.8 and then 0.06, with the
			// fortress at 0.48.
			Vector3 point = Math.Point3OnCircle(angle , 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.08f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.16f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.24f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.32f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.4f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.48f, 60);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.56f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.64f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.72f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.8f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.86f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.94f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
		}
		else if(danger < 8) 
		{
			float angle = Math.PI2 * UnityEngine.Random.value;
			Vector3 point = Math.Point3OnCircle(angle , 18);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.2f, 18);
			SpawnShip(ShipType.AxisGunShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.4f, 18);
			SpawnShip(ShipType.AxisGunShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.6f, 18);
			SpawnShip(ShipType.AxisGunShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.8f, 18);
			SpawnShip(ShipType.AxisGunShip, pos + point);
		}
		else if(danger < 9) 
		{
			float angle = Math.PI2 * UnityEngine.Random.value;
			// The first bomber sits at radius 24 and the other seven at 36, spaced an eighth of a
			// turn apart, with the deathstar opposite the first.
			Vector3 point = Math.Point3OnCircle(angle , 24);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.125f, 36);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.25f, 36);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.375f, 36);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.5f, 36);
			SpawnShip(ShipType.AxisDeathstar, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.625f, 36);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.75f, 36);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.875f, 36);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
		}
		else if(danger < 10) 
		{
			float angle = Math.PI2 * UnityEngine.Random.value;
			// One fortress at radius 24, then three at radius 50 a quarter turn apart.
			Vector3 point = Math.Point3OnCircle(angle , 24);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.25f, 50);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.5f, 50);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.75f, 50);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
		}
		else if(danger < 12) 
		{
			
			// Thirteen mixed ships at radius 50, using the same angle fractions as the danger-6
			// ring.
			float angle = Math.PI2 * UnityEngine.Random.value;
			Vector3 point = Math.Point3OnCircle(angle , 50);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.08f, 50);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.16f, 50);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.24f, 50);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.32f, 50);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.4f, 50);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.48f, 50);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.56f, 50);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.64f, 50);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.72f, 50);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.8f, 50);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.86f, 50);
			SpawnShip(ShipType.AxisBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.94f, 50);
			SpawnShip(ShipType.AxisBomber, pos + point);
		}
		else if(danger >= 12) 
		{
			// Same thirteen-slot ring at radius 60, with a deathstar in place of the battleship at
			// 0.16.
			float angle = Math.PI2 * UnityEngine.Random.value;
			Vector3 point = Math.Point3OnCircle(angle , 60);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.08f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.16f, 60);
			SpawnShip(ShipType.AxisDeathstar, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.24f, 60);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.32f, 60);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.4f, 60);
			SpawnShip(ShipType.AxisBigBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.48f, 60);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.56f, 60);
			SpawnShip(ShipType.AxisBattleFortress, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.64f, 60);
			SpawnShip(ShipType.AxisBattleShip, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.72f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.8f, 60);
			SpawnShip(ShipType.AxisFighter, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.86f, 60);
			SpawnShip(ShipType.AxisBomber, pos + point);
			point = Math.Point3OnCircle(angle + Math.PI2 * 0.94f, 60);
			SpawnShip(ShipType.AxisBomber, pos + point);
		}
		// Played once after any formation.
		Sound.PlaySound(SoundType.Sexy, 0.5f);
	}
	
	
}
