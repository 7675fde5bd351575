/*
 * Runs a level device whose flags make it a plain trap, a floor button, an invisible trigger relay
 * or a laser turret. Buttons cast a ray upward each frame against two layers and call Switch when
 * the result changes. Switch sets switchedOn and enables, disables or messages the linked
 * switchedOnTrigger object, and trigger relays pass Switch and turret calls on to that object.
 * Non-trigger traps animate from one sprite-sheet row with off, on and fire strips. Raising
 * turrets push themselves up by raiseAmount and then fire a raycast laser at the target given by
 * ActivateTurret. Damage sets disabled, after which the trap only smokes.
 */
using UnityEngine;

public class Trap : MonoBehaviour
{
	private SpriteManager spriteManager;
	private Sprite sprite;
	public int spriteSize = 32;
	public int spritePixels = 48;
	public int spriteOff;
	public int spriteOffFrames = 1;
	public int spriteOn = 1;
	public int spriteOnFrames = 3;
	public bool spriteLoop = true;
	public int spriteFire = 2;
	public int spriteFireFrames = 2;
	public int spriteRow;
	public bool switchedOn;
	public GameObject switchedOnTrigger;
	public bool raiseSelf;
	public float raiseAmount;
	private float startY;
	private float startX;
	private float fireY;
	private Character target;
	private bool disabled;
	private LayerMask groundLayer;
	private LayerMask playerLayer;
	public bool canFire;
	public Vector3 fireDirection = Vector3.down;
	public Vector3 firePoint = Vector3.down;
	/// <summary>
	/// Counts down every frame. While it is positive a shot is under way: Animate shows fire
	/// frames, and Update may hold the height.
	/// </summary>
	private float fireTime;
	public float frameTime = 0.1f;
	private float counter;
	private int frame;
	public bool isButton;
	public bool buttonSwitchOn;
	public bool isTrigger;
	public bool delaySwitch;
	public bool disableIfNoEnemies;
	public bool enableIfNoEnemies;

	private void Awake()
	{
		// Bit masks that select layers 9 and 10 as the raycast filters.
		groundLayer = 1 << 9;
		playerLayer = 1 << 10;
	}

	// use this for initialization
	private void Start()
	{
		// Trigger relays get no sprite. Update and Switch also skip Animate when isTrigger is set.
		if (!isTrigger)
		{
			var go = GameObject.Find("SpriteManagerProps");
			spriteManager = go.GetComponent(typeof(SpriteManager)) as SpriteManager;
			sprite = spriteManager.AddSprite(
				gameObject,
				spritePixels,
				spritePixels,
				spriteOff * spritePixels,
				(spriteRow + 1) * spritePixels,
				spritePixels,
				spritePixels,
				false
				);
			transform.eulerAngles = Vector3.zero;
			sprite.SetSizeXY(spriteSize, spriteSize);

			// A non-button trap starts with its linked object active exactly when switchedOn was
			// set beforehand.
			if (!isButton)
			{
				if (switchedOn)
				{
					if (switchedOnTrigger != null)
						switchedOnTrigger.gameObject.active = true;
				}
				else
				{
					if (switchedOnTrigger != null)
						switchedOnTrigger.gameObject.active = false;
				}
			}

			// The resting spot is kept because Update pins x to startX and measures the raise from
			// startY.
			if (raiseSelf)
			{
				startY = transform.position.y;
				startX = transform.position.x;
			}

			if (canFire && fireDirection.x > 0f)
			{
				sprite.SetSizeXY(-spriteSize, spriteSize);
			}
		}
	}

	private void Update()
	{
		if (isButton)
		{
			RaycastHit hitG;
			RaycastHit hitP;
			// The ray starts 3 units below the button and reaches 5 units up. Anything on either
			// layer from 3 below to 2 above its centre holds it down.
			Ray ray = new Ray(transform.position - Vector3.up * 3f, Vector3.up);

			// Ground is tested first. Either hit switches on, and only losing both switches off,
			// so Switch runs only on a change.
			if (Physics.Raycast(ray, out hitG, 5f, groundLayer))
			{
				if (!switchedOn)
				{
					Switch(true);
					Sound.PlaySound(SoundType.Beep, 0.4f);
				}
			}
			else if (Physics.Raycast(ray, out hitP, 5f, playerLayer))
			{
				if (!switchedOn)
				{
					Switch(true);
					Sound.PlaySound(SoundType.Beep, 0.4f);
				}
			}
			else
			{
				if (switchedOn)
					Switch(false);
			}
		}

		if (!isTrigger)
		{
			float t = Time.deltaTime;
			counter += t;
			fireTime -= t;

			// The animation advances one frame per frameTime, and leftover time carries over. A
			// disabled trap stops animating and emits smoke at its fire point instead.
			if (counter > frameTime)
			{
				counter -= frameTime;
				frame++;
				if (!disabled)
					Animate();
				else
					Map.Smoke(transform.position + firePoint, 2f);
			}

			if (switchedOn && !disabled && raiseSelf && GetComponent<Rigidbody>() != null)
			{
				if (transform.position.y < startY + raiseAmount)
				{
					// The upward push is 14000 × deltaTime while the turret is below startY +
					// raiseAmount.
					GetComponent<Rigidbody>().AddForce(Vector3.up * 14000f * t);
				}

				// The turret fires only when fireTime has run out and it is within 2 units of full
				// height. The target must also be within 3 units vertically of the fire point,
				// within 50 units horizontally and on the side fireDirection points to.
				if (fireTime <= 0f)
				{
					if (transform.position.y + 2 >= startY + raiseAmount && target != null)
					{
						if (Mathf.Abs(transform.position.y + firePoint.y - target.transform.position.y) < 3f)
						{
							if (Mathf.Abs(target.transform.position.x - transform.position.x) < 50f)
							{
								if (Mathf.Sign(target.transform.position.x - transform.position.x) == Mathf.Sign(fireDirection.x))
								{
									// Setting frame to -2 delays the shot: Animate calls Shoot
									// when frame reaches 0, two animation ticks later. fireTime 1
									// keeps Animate in the fire branch until then.
									frame = -2;
									fireTime = 1f;
									fireY = transform.position.y;
									Animate();
								}
							}
						}
					}
				}
			}

			if (raiseSelf)
			{

				// While more than 0.2 of fireTime remains, the turret is held at fireY so its
				// height stays fixed through the shot. z is always forced to 0.
				if (fireTime > 0.2f)
				{
					transform.position = new Vector3(startX, fireY, 0f);
				}
				else
				{
					transform.position = new Vector3(startX, transform.position.y, 0f);
				}

				sprite.Transform();
			}
		}
	}

	private void Animate()
	{
		if (canFire)
		{
			if (fireTime > 0f && !disabled)
			{
				if (raiseSelf && frame == 0)
				{
					// The turret shoots only if the target is less than 3 units above the fire
					// point. Otherwise fireTime is zeroed, which ends this attempt so Update can
					// aim again.
					if (target.transform.position.y < transform.position.y + firePoint.y + 3f)
					{
						Shoot();
					}
					else
					{
						fireTime = 0f;
						Animate();
					}
				}

				// Looping strips cycle with frame % count, while non-looping ones clamp frame to
				// 0..count. With spriteFire 2 and 2 frames, frame 5 gives column 3 when looping,
				// or column 4 when clamped.
				if (spriteLoop)
				{
					int f = spriteFire + (frame % spriteFireFrames);
					sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
				}
				else
				{
					int f = spriteFire + Mathf.Clamp(frame, 0, spriteFireFrames);
					sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
				}
			}
			else
			{
				if (switchedOn)
				{
					if (spriteLoop)
					{
						int f = spriteOn + (frame % spriteOnFrames);
						sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
					}
					else
					{
						int f = spriteOn + Mathf.Clamp(frame, 0, spriteOnFrames);
						sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
					}
				}
				else
				{
					if (spriteLoop)
					{
						int f = spriteOff + (frame % spriteOffFrames);
						sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
					}
					else
					{
						int f = spriteOff + Mathf.Clamp(frame, 0, spriteOffFrames);
						sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
					}
				}
			}
		}
		else
		{
			if (switchedOn && !disabled)
			{
				// With delaySwitch the linked object is enabled only when frame reaches 5. Switch
				// sets frame to -15, so this happens 20 ticks after switching on, which is 2 s at
				// frameTime 0.1.
				if (delaySwitch && frame == 5 && switchedOnTrigger != null)
				{
					switchedOnTrigger.gameObject.active = true;
				}

				if (spriteLoop)
				{
					int f = spriteOn + (frame % spriteOnFrames);
					sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
				}
				else
				{
					int f = spriteOn + Mathf.Clamp(frame, 0, spriteOnFrames);
					sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
				}
			}
			else
			{
				if (spriteLoop)
				{
					int f = spriteOff + (frame % spriteOffFrames);
					sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
				}
				else
				{
					int f = spriteOff + Mathf.Clamp(frame, 0, spriteOffFrames);
					sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(f * spritePixels, (spriteRow + 1) * spritePixels);
				}
			}
		}
	}

	private void Shoot()
	{
		Sound.PlaySound(SoundType.Shoot, 0.6f);

		// After a shot Update keeps the height fixed until fireTime falls to 0.2, and it cannot
		// aim again until fireTime reaches 0.
		fireTime = 0.6f;

		RaycastHit hitG;
		RaycastHit hitP;
		Vector3 dir = fireDirection;
		// The ray starts 5 units behind the fire point so that hits right at the muzzle still
		// count. Both layers are cast up to 200 units.
		Ray ray = new Ray(transform.position + firePoint - dir * 5f, dir);
		float distP = 1000;
		float distW = 1000;

		if (Physics.Raycast(ray, out hitG, 200f, groundLayer))
		{
			// Distances compare the x of the hit collider's transform with the trap's x, not the
			// ray hit distance. 1000 means no hit.
			distW = Mathf.Abs(hitG.collider.transform.position.x - transform.position.x);
		}

		if (Physics.Raycast(ray, out hitP, 200f, playerLayer))
		{
			distP = Mathf.Abs(hitP.collider.transform.position.x - transform.position.x);
		}

		if (distP < 200f || distW < 200f)
		{
			// The nearer of the player and ground hits takes the shot, and a tie goes to ground.
			if (distP < distW)
			{
				var h = hitP.collider;
				Character c = (Character)h.GetComponent(typeof(Character));

				if (c != null)
					c.DamageLaser(dir);
				// A hit target is dropped, so the turret needs another ActivateTurret call before
				// it can fire again.
				if (c == target)
					target = null;
				Map.DrawBeam(transform.position + firePoint, hitP.point + dir * 2f);
			}
			else
			{
				var h = hitG.collider;
				Prop p = (Prop)h.GetComponent(typeof(Prop));
				if (p != null)
					p.Knock(ray.direction * 60);

				Trap t = (Trap)h.GetComponent(typeof(Trap));
				if (t != null)
					t.Damage(dir);
				Map.DrawBeam(transform.position + firePoint, hitG.point + dir * 2f);
			}
		}
		else
		{
			// With nothing within range, the beam is drawn 150 units along fireDirection.
			Map.DrawBeam(transform.position + firePoint, transform.position + firePoint + dir * 150f);
		}
	}

	public void Switch(bool on)
	{
		// The enemy-count gates run first. disableIfNoEnemies ignores every call while enemies
		// remain, and enableIfNoEnemies ignores switch-on requests once none remain.
		if (disableIfNoEnemies && Map.enemyCount > 0)
			return;
		if (enableIfNoEnemies && Map.enemyCount <= 0 && on)
			return;

		// A disabled trap never switches on: an on request for it falls through to the off branch.
		if (on && !disabled)
		{
			frame = 0;
			switchedOn = true;
			if (!isTrigger)
				Animate();

			if (!delaySwitch)
			{
				if (switchedOnTrigger != null)
				{
					if (isButton)
					{
						// A button drives its linked object in the same direction when
						// buttonSwitchOn is set, and in the opposite direction otherwise. In both
						// cases it sends Switch and sets active.
						if (buttonSwitchOn)
						{
							switchedOnTrigger.SendMessage("Switch", true, SendMessageOptions.DontRequireReceiver);
							switchedOnTrigger.gameObject.active = true;
						}
						else
						{
							switchedOnTrigger.SendMessage("Switch", false, SendMessageOptions.DontRequireReceiver);
							switchedOnTrigger.gameObject.active = false;
						}
					}
					else
					{
						if (!isTrigger)
						{
							switchedOnTrigger.gameObject.active = true;
						}
						else
						{
							switchedOnTrigger.SendMessage("Switch", true);
						}
					}
				}
			}
			else
			{
				frame = -15;
			}
		}
		else
		{
			if (delaySwitch)
			{
				// Switching off is never delayed for the linked object, but the frame restarts
				// mirrored. With spriteOffFrames 1 and frame 0, frame becomes 1.
				frame = Mathf.Clamp(spriteOffFrames - frame, 0, spriteOffFrames);
			}
			else
			{
				frame = 0;
			}

			switchedOn = false;
			if (!isTrigger)
				Animate();

			if (switchedOnTrigger != null)
			{
				if (isButton)
				{
					if (buttonSwitchOn)
					{
						switchedOnTrigger.SendMessage("Switch", false, SendMessageOptions.DontRequireReceiver);
						switchedOnTrigger.gameObject.active = false;
					}
					else
					{
						switchedOnTrigger.SendMessage("Switch", true, SendMessageOptions.DontRequireReceiver);
						switchedOnTrigger.gameObject.active = true;
					}
				}
				else
				{
					if (!isTrigger)
					{
						switchedOnTrigger.gameObject.active = false;
					}
					else
					{
						switchedOnTrigger.SendMessage("Switch", false);
					}
				}
			}
		}
	}

	/// <summary>
	/// A trigger relay passes the character on to its linked object. A turret stores it as target
	/// and switches on, which lets Update start raising and aiming.
	/// </summary>
	public void ActivateTurret(Character c)
	{
		if (!disabled)
		{
			if (!isTrigger)
			{
				switchedOn = true;
				target = c;
			}
			else
			{
				switchedOnTrigger.SendMessage("ActivateTurret", c);
			}
		}
	}

	public void DeactivateTurret()
	{
		if (!isTrigger)
		{
			switchedOn = false;
			target = null;
		}
		else
		{
			switchedOnTrigger.SendMessage("DeactivateTurret");
		}
	}

	/// <summary>
	/// Nothing in this class clears disabled, so the trap stays off. Its Update then only counts
	/// frames, emits smoke and, for raising traps, keeps the position pinned.
	/// </summary>
	public void Damage(Vector3 direction)
	{
		disabled = true;
		switchedOn = false;
		DeactivateTurret();
		Animate();
		if (switchedOnTrigger != null)
			switchedOnTrigger.gameObject.active = false;
	}
}
