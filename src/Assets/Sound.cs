/*
 * Keeps one persistent sound object that owns three audio sources, one each for music, unit sounds
 * and other effects, and exposes static calls that play through it. Awake keeps the first instance
 * and destroys later ones, and Setup stores it in the static field that every static method reads,
 * so those methods need Setup to have run. The on/off choice is saved in player preferences. The
 * current music type is remembered even while sound is off, so switching sound back on can resume
 * it.
 */
using UnityEngine;

public class Sound : MonoBehaviour {
	
	// Effects
	
	public AudioClip effectHit1;
	public AudioClip effectHit2;
	public AudioClip effectHit3;
			
	public AudioClip effectShoot1;
	public AudioClip effectShoot2;

	public AudioClip effectLaser1;
	public AudioClip effectLaser2;

	public AudioClip effectExplode1;
	public AudioClip effectExplode2;
	public AudioClip effectExplode3;

	public AudioClip effectMissile1;
	public AudioClip effectMissile2;

	public AudioClip effectBeep1;
	public AudioClip effectBeep2;
	public AudioClip effectBeep3;
	public AudioClip effectBeep4;

	public AudioClip effectSexy1;
	public AudioClip effectNo1;

	public AudioClip effectEnd1;
	public AudioClip effectEnd2;

	public AudioClip effectCharge1;

	private AudioSource unitSounds;

	// Music

	public AudioClip musicMenu;
	public AudioClip musicStage;

	private AudioSource music;
	/// <summary>
	/// Last music type asked for, kept even while sound is off; PlayMusic compares against it so it
	/// does not restart a track that is already playing.
	/// </summary>
	private static MusicType levelMusicType = MusicType.None;

	private static bool soundOn = true;
	
	private AudioSource effectsSounds;
	
	private static Sound sound;
	
	private bool isSetup;
	
	public static bool IsOn () {return soundOn;}

	public static void SoundOn () {
		// A saved 2 means on and a saved 1 means off; Setup only checks for 1.
		PlayerPrefs.SetInt("soundon", 2 );		
		soundOn = true;
		// Clear the remembered type first so PlayMusic sees a change and starts the track that was
		// asked for while sound was off.
		MusicType type = levelMusicType;
		levelMusicType = MusicType.None;
		PlayMusic(type);
	}

	public static void SoundOff () {
		PlayerPrefs.SetInt("soundon", 1 );		
		soundOn = false;
		StopAllMusic();
	}

	public void Setup () {
		// Only the first call does work; later calls return at once.
		if (!isSetup) {
			sound = this;
			
			// Sources are added only when the object has none yet; if one already exists, the
			// three source fields are not assigned here.
			if (GetComponent(typeof(AudioSource)) == null) {
				unitSounds = 	(AudioSource) gameObject.AddComponent(typeof(AudioSource));
				music   = 		(AudioSource) gameObject.AddComponent(typeof(AudioSource));
				effectsSounds = (AudioSource) gameObject.AddComponent(typeof(AudioSource));
				gameObject.name = "Sound (Indestructible)";
				
				DontDestroyOnLoad(gameObject);

				// GetInt returns 0 when the key was never saved, so a first run keeps sound on;
				// only a saved 1 turns it off.
				int soundOn =  PlayerPrefs.GetInt("soundon");
				if (soundOn == 1) Sound.soundOn = false;
				
			}
			isSetup = true;
		}		
	}
	
	void Awake () {
		// Kept only if it is the sole Sound in the scene and none has been registered yet;
		// otherwise this object is removed, so loading a scene that holds another Sound does not
		// add a second player.
		if (FindObjectsOfType(typeof(Sound) ).Length <= 1 && sound == null)	{
			Setup ();
		} else {
			Destroy (gameObject);
		}
	}
	
	public static void StopAllMusic () {
		sound.music.Stop();
	}

	public static void PlayMusic (MusicType type) {
		if (soundOn) {
			// A track restarts only when the requested type differs from the current one, so
			// asking for the same type twice leaves the music playing uninterrupted.
			if (type == MusicType.Menu && levelMusicType != MusicType.Menu) {
				sound.music.Stop();
				sound.music.volume = 0.75f;
				sound.music.loop = true;
				sound.music.clip = sound.musicMenu;
				sound.music.Play();
			} else if (type == MusicType.Stage && levelMusicType != MusicType.Stage) {
				sound.music.Stop();
				sound.music.volume = 0.40f;
				sound.music.loop = true;
				sound.music.clip = sound.musicStage;
				sound.music.Play();
			}
		}
		levelMusicType = type;
	}

	public static void AdjustPitch () {
		// The square root softens the change: a time scale of 0.25 gives pitch 0.5, and a time
		// scale of 1 leaves pitch at 1.
		float f = Mathf.Sqrt(Time.timeScale);
		sound.music.pitch = f;
		sound.effectsSounds.pitch = f;
		sound.unitSounds.pitch = f;
	}

	public static void RandomPitch () {
		// Pitch lands between 0.6 and 1.4 on both effect sources; music keeps its pitch until
		// AdjustPitch runs.
		float f = 0.6f + Random.value * 0.8f;

		sound.effectsSounds.pitch = f;
		sound.unitSounds.pitch = f;
	}
	
	public static void PlaySound (SoundType type, float v) {
		// Nothing plays for zero or negative volume, or when sound is off.
		if (v > 0f && soundOn) {
			// Shoot, End, Laser and Missile play on the unit source; the other types play on the
			// effects source.
			switch (type) {
				case SoundType.Charge:
					sound.effectsSounds.PlayOneShot(sound.effectCharge1, v);
					break;
				case SoundType.Sexy:
					sound.effectsSounds.PlayOneShot(sound.effectSexy1, v);
					break;
				case SoundType.No:
					sound.effectsSounds.PlayOneShot(sound.effectNo1, v);
					break;
				case SoundType.Explode:
					// The int overload of Random.Range excludes its upper bound, so i is 0, 1 or
					// 2; 0 falls through to the last clip, giving each of the three clips an even
					// chance.
					int i = Random.Range(0, 3);
					if (i == 1) {
						sound.effectsSounds.PlayOneShot(sound.effectExplode1, v);
					} else if (i == 2) {
						sound.effectsSounds.PlayOneShot(sound.effectExplode2, v);
					} else {
						sound.effectsSounds.PlayOneShot(sound.effectExplode3, v);
					}
					break;
				case SoundType.End:
					int j = Random.Range(0, 2);
					if (j == 1) {
						sound.unitSounds.PlayOneShot(sound.effectEnd1, v);
					} else {
						sound.unitSounds.PlayOneShot(sound.effectEnd2, v);
					}
					break;
				case SoundType.Shoot:
					int k = Random.Range(0, 2);
					if (k == 1) {
						sound.unitSounds.PlayOneShot(sound.effectShoot1, v);
					} else {
						sound.unitSounds.PlayOneShot(sound.effectShoot2, v);
					}
					break;
				case SoundType.Hit:
					int l = Random.Range(0, 3);
					if (l == 1) {
						sound.effectsSounds.PlayOneShot(sound.effectHit1, v);
					} else if (l == 2) {
						sound.effectsSounds.PlayOneShot(sound.effectHit2, v);
					} else {
						sound.effectsSounds.PlayOneShot(sound.effectHit3, v);
					}
					break;
				case SoundType.Laser:
					int m = Random.Range(0, 2);
					if (m == 1) {
						sound.unitSounds.PlayOneShot(sound.effectLaser1, v);
					} else {
						sound.unitSounds.PlayOneShot(sound.effectLaser2, v);
					}
					break;
				case SoundType.Beep:
					// n runs from 0 to 3, and 0 picks the fourth beep.
					int n = Random.Range(0, 4);
					if (n == 1) {
						sound.effectsSounds.PlayOneShot(sound.effectBeep1, v);
					} else if (n == 2) {
						sound.effectsSounds.PlayOneShot(sound.effectBeep2, v);
					} else if (n == 3) {
						sound.effectsSounds.PlayOneShot(sound.effectBeep3, v);
					} else {
						sound.effectsSounds.PlayOneShot(sound.effectBeep4, v);
					}
					break;
				case SoundType.Missile:
					int o = Random.Range(0, 2);
					if (o == 1) {
						sound.unitSounds.PlayOneShot(sound.effectMissile1, v);
					} else {
						sound.unitSounds.PlayOneShot(sound.effectMissile2, v);
					}
					break;
				default:break;
			}
		}
	}
} 
