/*
 * Runs a physics-driven prop drawn as a sprite from the "SpriteManagerProps" sheet and registered
 * with Map at Start. Its action decides each frame's handling. Entering or leaving a collider
 * tagged "DeathAcid" switches between Float and Fall unless dead is set. Knock returns the prop to
 * Fall with a spin and an added velocity, and Push applies a scaled force. Every Update damps
 * motion where it applies, pins z to zPos, keeps rotation only about z and then refreshes the
 * sprite.
 */
using System;
using UnityEngine;

public class Prop : MonoBehaviour
{
	static public float ground = -16f;
	private SpriteManager spriteManager;
	private Sprite sprite;
	public int spriteSize = 24;
	public int spritePixels = 24;
	public int spriteIdle;
	public int spriteIdleFrames = 3;
	public int spriteDie = 11;
	public int spriteDieFrames = 6;
	public int spriteIdleRow;
	public int spriteDieRow;
	private int frame;
	public float frameRate = 0.066f;
	public Vector3 pos = Vector3.zero;
	public float speed = 10f;
	public float zPos = 15f;
	public bool restingAtStart = true;
	public ExplosionType explosionType = ExplosionType.EvilShip;
	private ActionType action = ActionType.Fall;
	private Rigidbody body;
	public bool dead;

	// finished falling and now floating in the acid
	private bool floating;
	public bool pooFloat;
	public float groundOffset;

	// use this for initialization
	private void Start()
	{
		var go = GameObject.Find("SpriteManagerProps");
		spriteManager = go.GetComponent(typeof(SpriteManager)) as SpriteManager;
		sprite = spriteManager.AddSprite(
			gameObject,
			spritePixels,
			spritePixels,
			spriteIdle * spritePixels,
			(spriteIdleRow + 1) * spritePixels,
			spritePixels,
			spritePixels,
			false
			);
		transform.eulerAngles = Vector3.zero;
		sprite.SetSizeXY(spriteSize, spriteSize);
		Map.AddProp(this);

		pos = new Vector3(transform.position.x, transform.position.y, zPos);
		transform.position = pos;

		body = GetComponent<Rigidbody>();
		// A resting prop's Rigidbody sleeps until Knock or Push wakes it. The action is Fall
		// either way.
		if (restingAtStart)
			body.Sleep();
		else
			action = ActionType.Fall;
	}

	private void Update()
	{
		float t = Time.deltaTime;

		if (action == ActionType.Fall)
		{
			// Multiplying by (1 - deltaTime) acts as frame-based drag. At 60 fps the velocity
			// loses about 1.7% each frame.
			body.velocity = body.velocity * (1f - t);

			pos = transform.position;
			transform.position = new Vector3(pos.x, pos.y, zPos);
			transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z);
		}
		else if (action == ActionType.Slide)
		{
			// Slide ignores physics and places the prop at the stored pos rounded to whole units.
			transform.position = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), zPos);
			transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z);
		}
		else if (action == ActionType.Float)
		{
			body.velocity = body.velocity * (1f - t);
			transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z);

			// This is the nearest multiple of 90°. For example, 100° rounds to 90°, and the spin
			// nudge below then eases the prop toward it.
			float eulerZ = Mathf.Round(transform.eulerAngles.z / 90f) * 90f;
			body.angularVelocity = body.angularVelocity * (1f - t * 3f);

			// Below y -20 a force proportional to depth pushes up toward -20. At y -25 it is 5 × t
			// × 2500, or × 700 when pooFloat is set, so pooFloat props get a weaker push and sit
			// deeper.
			if (transform.position.y < -20)
			{
				float diff = eulerZ - transform.eulerAngles.z;
				body.angularVelocity += new Vector3(0, 0, diff * t * 0.04f);

				if (!pooFloat)
				{
					// this the float at normal ground level part, where the push force drops off
					body.AddForce(new Vector3(0f, -20 - transform.position.y, 0) * t * 2500f);
				}
				else
				{
					// this the sinking into the acid part. where the push force drops off
					body.AddForce(new Vector3(0f, -20 - transform.position.y, 0) * t * 700f);
				}
			}
		}

		sprite.Transform();
	}

	private void Animate()
	{
		if (action == ActionType.Idle)
		{
			int f = spriteIdle + (frame % spriteIdleFrames);
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteIdleRow + 1) * spritePixels);
		}
		else if (action == ActionType.Die)
		{
			int f = spriteDie + (frame % spriteDieFrames);
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteDieRow + 1) * spritePixels);
		}
	}

	public void Knock(Vector3 force)
	{
		Sound.PlaySound(SoundType.Hit, 0.6f);
		action = ActionType.Fall;
		// Random.value × 1 + 2 gives a spin magnitude between 2 and 3 about z, multiplied by
		// Math.RandomNegativePositive(). The force is added to the current velocity, not put in
		// its place.
		body.angularVelocity = new Vector3(0, 0, (UnityEngine.Random.value * 1 + 2) * Math.RandomNegativePositive());
		body.WakeUp();
		body.velocity += force;
	}

	public void Push(Vector3 force)
	{
		body.WakeUp();
		// The force is scaled by 50 and applied with AddForce's default Force mode, so its effect
		// builds over physics steps.
		body.AddForce(force * 50f);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("DeathAcid") && !dead)
		{
			action = ActionType.Float;
		}
	}
	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("DeathAcid") && !dead)
		{
			action = ActionType.Fall;
		}
	}
}
