/*
 * Runs a sprite-animated, physics-driven character through a state machine on its ActionType.
 * Start registers it with Map and gets a sprite from the SpriteManagerEntities object, unless
 * Setup already supplied one. Each Update snaps the character to ground found by two short
 * downward rays, steps the animation, and applies damping, landing and level changes for the
 * current state. After death it counts dieTime down to Explode. Controllers such as Enemy call
 * Walk, Stop, Attack and Jump. A Walk call sets playerControlled, which Update reads once and then
 * clears.
 */
using UnityEngine;
using System;

public class Character : MonoBehaviour {
	SpriteManager spriteManager;
	Sprite sprite;
	/// <summary>
	/// Each animation is a starting column, a frame count and a zero-based row in the sheet; the
	/// cell's pixel origin is (column × spritePixels, (row + 1) × spritePixels), e.g. walk frame 7
	/// → column 5 + 7 % 6 = 6 → (144, 24).
	/// </summary>
	public int spriteIdle = 0;
	public int spriteIdleFrames = 3;
	public int spriteIdleRow = 0;
	public int spriteWalk = 5;
	public int spriteWalkFrames = 6;
	public int spriteWalkRow = 0;
	public int spriteJump = 4;
	public int spriteJumpFrames = 1;
	public int spriteJumpRow = 0;
	public int spriteDie = 11;
	public int spriteDieFrames = 6;
	public int spriteDieRow = 0;
	public int spriteDieLaser = 11;
	public int spriteDieLaserFrames = 6;
	public int spriteDieLaserRow = 0;
	public int spriteDieFire = 11;
	public int spriteDieFireFrames = 6;
	public int spriteDieFireRow = 0;
	public int spriteAttack = 5;
	public int spriteAttackFrames = 2;
	public int spriteAttackRow = 0;
	public int spriteUse = 15;
	public int spriteUseFrames = 2;
	public int spriteUseRow = 0;
	public int spriteLaptop = 5;
	/// <summary>
	/// spritePixels is the size of one cell in the sheet; spriteSize is the drawn size, and a
	/// negative width is passed to SetSizeXZ when facing left.
	/// </summary>
	public int spritePixels = 24;
	public int spriteSize = 24;
	
	public bool robotLaser = false;
	
	/// <summary>
	/// Seconds per animation frame, not frames per second.
	/// </summary>
	public float frameRate = 0.066f;	
	int frame = 0;
	float counter = 0;
	
	public ActionType action = ActionType.Idle;
	
	public Vector3 pos = Vector3.zero;
	public static float ground = -21;
	
	public float speed = 10;
	Vector3 targetPosition;
	
	public Vector3 velocity = Vector3.zero;
	
	Transform thisTransform;
	Rigidbody body;
	
	public bool evil = false;
	public bool dead = false;
	public float dieTime = 1.5f;
	public bool canExplode = true;
	public ExplosionType explosionType = ExplosionType.GoodShip;
	/// <summary>
	/// Set by Walk and cleared at the end of every Update; while it is set, the horizontal air drag
	/// in the Jump state is skipped.
	/// </summary>
	private bool playerControlled = false;
	public bool touchingGround = false;
	private LayerMask groundLayer;
	private LayerMask playerLayer;
	
	void Awake(){	
		body = GetComponent<Rigidbody>();	
		// Single-layer bit masks: groundLayer limits the ground, step and prop rays, and
		// playerLayer limits the character rays in Shoot.
		groundLayer = 1 << 9;
		playerLayer = 1 << 10;
	}	
	
	void Start () {	
		
		// Registration comes before the dead check, so Map also lists characters that are
		// deactivated right away.
		Map.AddCharacter(this);
		
		if (!dead) {
			thisTransform = transform;	
			// Setup may already have assigned a manager and sprite; the sprite starts on the first
			// idle cell.
			if (spriteManager == null) {
				GameObject temp = GameObject.Find("SpriteManagerEntities");
				spriteManager = temp.GetComponent(typeof(SpriteManager)) as SpriteManager;
				sprite = spriteManager.AddSprite(gameObject, spritePixels, spritePixels, spriteIdle * spritePixels, (spriteIdleRow + 1) * spritePixels, spritePixels, spritePixels);
			}
			targetPosition = thisTransform.position;
			dead = false;
			// A random phase within one frame period keeps characters created together from
			// switching frames at the same moment.
			counter = UnityEngine.Random.value * frameRate;
			
			sprite.SetSizeXZ(spriteSize,spriteSize);
			transform.eulerAngles = new Vector3(-90,0,0);
		} else {
			// A character marked dead before Start is switched off without ever getting a sprite.
			gameObject.active = false;
		}
	}
	
	//////////////// UPDATE ////////////////
	void Update () {
		float deltaTime = Time.deltaTime;
		
		counter += deltaTime;
		
		// The right probe is tried first and the left only if it misses. A hit within 9 units
		// snaps the centre 8 above the hit point, but only while not rising, and the ±3.6 undoes
		// the probe offset. For example, at (10, 30) with ground at y = 24, the hit (13.6, 24)
		// gives (10, 32).
		RaycastHit rch;
		if (Physics.Raycast(new Ray(transform.position + Vector3.right * 3.6f, Vector3.down), out rch, 9, groundLayer))
		{
			if (body.velocity.y<=0) {
				transform.position = rch.point + Vector3.up * 8 - Vector3.right * 3.6f;
			}
			touchingGround = true;
		} else if (Physics.Raycast(new Ray(transform.position - Vector3.right * 3.6f, Vector3.down), out rch, 9, groundLayer))
		{
			if (body.velocity.y<=0) {
				transform.position = rch.point + Vector3.up * 8 + Vector3.right * 3.6f;
			}
			touchingGround = true;
		} else {
			touchingGround = false;
			
		}
		
		// Subtracting keeps the remainder but advances at most one frame per Update. A negative
		// counter, as set by the Damage methods, delays the next frame.
		if (counter>=frameRate) {
			counter-=frameRate;
			
			frame++;
			
			Animate();		
		}
		
		if (!dead) {			
			if (action == ActionType.Idle){				
				// Per-frame damping: at 60 fps the factor is about 0.883.
				body.velocity *= (1-deltaTime * 7);
				if (touchingGround) {					
					// When nearly still, the position is rounded to whole units and z is forced to
					// 0.
					if (Mathf.Abs(body.velocity.x) < 2) {
						
						pos = transform.position;
						transform.position = new Vector3(Mathf.Round(pos.x),Mathf.Round(pos.y),0);
					}
				} else {
					action = ActionType.Jump;
				}			
			} else if (action == ActionType.Walk) {

				pos = transform.position;
				
				if (evil) {
										
				} else {
					// Only non-evil characters change level past ±105 while moving outward. If
					// there is no level to go to, horizontal motion stops; leaving on the left
					// side also loads the MainMenu scene.
					if (pos.x > 105) {
						if (body.velocity.x > 0) {						
							if (!Map.NextLevel()) {
								body.velocity = new Vector3(0,body.velocity.y,0);
							}
						} 
					} else if (pos.x < -105) {
						if (body.velocity.x < 0) {						
							if (!Map.PreviousLevel()) {
								body.velocity = new Vector3(0,body.velocity.y,0);
								Application.LoadLevel("MainMenu");
							}
						}
					}
				}
				if (!touchingGround) {
					action = ActionType.Jump;
				}
				pos = transform.position;
				transform.position = new Vector3(pos.x,pos.y,0);
			} else if (action == ActionType.Die || action == ActionType.DieLaser || action == ActionType.DieFire) {
				body.velocity *= 1-deltaTime*1;
				pos = transform.position;
			} else if (action == ActionType.Jump){
				
				if (evil) {
										
				} else {
					if (pos.x > 105) {
						if (body.velocity.x > 0) {						
							if (!Map.NextLevel()) {
								body.velocity = new Vector3(0,body.velocity.y,0);
							}
						} 
					} else if (pos.x < -105) {
						if (body.velocity.x < 0) {						
							if (!Map.PreviousLevel()) {
								body.velocity = new Vector3(0,body.velocity.y,0);
							}
						}
					}
				}
					
				// Landing: on ground and with vertical speed below 1, the character returns to
				// Idle.
				if (touchingGround) {
					if (body.velocity.y < 1) {
						action = ActionType.Idle;						
					}
				}
				
				// Air drag applies only on frames without a Walk call; at 60 fps horizontal speed
				// is scaled by about 0.817.
				if (!playerControlled) {
					body.velocity = new Vector3(body.velocity.x * (1-deltaTime*11), body.velocity.y,0);	
				}	
				
				pos = transform.position;
				transform.position = new Vector3(pos.x,pos.y,0);
			}
			sprite.Transform();
		} else {
			// Dead characters still refresh their sprite, but tolerate having none.
			if (sprite!=null) sprite.Transform();
			// The countdown runs only until Explode, which clears canExplode.
			if (canExplode) {
				dieTime -= deltaTime;
				if (dieTime <= 0) {
					Explode();
				}
			}
		}	
		playerControlled = false;
		
	}
	
	/// <summary>
	/// Calling this before Start stops Start from looking up SpriteManagerEntities.
	/// </summary>
	public void Setup(SpriteManager spriteManager, SpriteManager spriteManagerBlips) {
		this.spriteManager = spriteManager;
		sprite = spriteManager.AddSprite(gameObject, spritePixels, spritePixels, spriteIdle * spritePixels, (spriteIdleRow + 1) * spritePixels, spritePixels, spritePixels );
	}
	
	public SpriteManager GetSpriteManager() {
		return spriteManager;	
	}
	
	public void GotoLaptop() {
		if (touchingGround) {
			// The laptop cell lasts only until the next animation tick replaces it.
			if (!dead) sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(spriteLaptop*spritePixels, (spriteIdleRow+1)*spritePixels);
		}
	}
	
	//////////////// ANIMATE ////////////////
	public void Animate(){		
		// Idle, Walk, Jump and Attack loop with a modulo. DieLaser and DieFire hold on their last
		// cell, e.g. frame 9 with 6 frames clamps to 5 → column 16. Die shows one cell. Other
		// actions, such as Fall, keep the current cell.
		if (action == ActionType.Idle) {
			int step = spriteIdle + frame % spriteIdleFrames;
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteIdleRow+1)*spritePixels);			
		} else if (action == ActionType.Walk) {
			int step = spriteWalk + frame % spriteWalkFrames;
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteWalkRow+1)*spritePixels);
		} else if (action == ActionType.Die) {
			int step = spriteDie;
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteDieRow+1)*spritePixels);
		} else if (action == ActionType.DieLaser) {
			int step = spriteDieLaser + Mathf.Clamp(frame,0,spriteDieLaserFrames-1);
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteDieLaserRow+1)*spritePixels);
		} else if (action == ActionType.DieFire) {
			int step = spriteDieFire + Mathf.Clamp(frame,0,spriteDieFireFrames-1);
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteDieFireRow+1)*spritePixels);
		} else if (action == ActionType.Jump) {
			int step = spriteJump + frame % spriteJumpFrames;
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteJumpRow+1)*spritePixels);
		} else if (action == ActionType.Attack) {
			int step = spriteAttack + frame % spriteAttackFrames;
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteAttackRow+1)*spritePixels);	
			// Attack resets frame to 0, so frame 1 comes exactly once per attack, one frameRate
			// later. Shoot returns true on every path, so the sound and CoolDown always follow.
			if (frame == 1) {
				if (Shoot()) {
					Sound.PlaySound(SoundType.Shoot, 0.6f);
					gameObject.SendMessage("CoolDown");
				}
			}
			if (frame == 6) {
				// Without robotLaser, the character stays in Attack until Walk, Rest, Jump, a
				// Damage method or Knock changes the state, because Stop ignores Attack.
				if (robotLaser) Rest();
			}
		} 
	}
	/// <summary>
	/// Only Shoot reads targetPosition.
	/// </summary>
	public void SetDestination(Vector3 pos) {
			
		targetPosition = pos;
	}
	
	/// <summary>
	/// A ray from 7 below the centre looks 6 units ahead. If the path is clear, the force pushes
	/// the speed toward direction.x: for example, at rest with x = 12 at 60 fps, the force is 12 ×
	/// 1000/60 = 200. If only the low ray is blocked and a ray 3 below is clear, a weaker push with
	/// upward force climbs the step.
	/// </summary>
	public void Walk(Vector3 direction) {
		if (!dead) {
			if (action != ActionType.Jump) {
				Vector3 movement = direction.normalized;
				RaycastHit hitForward;
				if (!Physics.Raycast(new Ray(transform.position + Vector3.down * 7 , movement), out hitForward, 6, groundLayer)){
					// The frame counter resets only when entering Walk.
					if (action != ActionType.Walk) {
						frame = 0;
						Animate();
					}
					if (direction.x > 0) {		
						sprite.SetSizeXZ(spriteSize,spriteSize);
					} else {
						sprite.SetSizeXZ(-spriteSize,spriteSize);
					}
					action = ActionType.Walk;
					body.AddForce(new Vector3(direction.x - body.velocity.x,0,0) * Time.deltaTime * 1000);
					playerControlled = true;
				} else {
					if (!Physics.Raycast(new Ray(transform.position + Vector3.down * 3 , movement), out hitForward, 6, groundLayer)) {
						body.AddForce(new Vector3((direction.x - body.velocity.x)/10,5,0) * Time.deltaTime * 1000);
						playerControlled = true;	
						action = ActionType.Walk;
					}
				}
			} else {
				Vector3 movement = direction.normalized;
				RaycastHit hitForward;
				if (!Physics.Raycast(new Ray(transform.position + Vector3.down * 7, movement), out hitForward, 6, groundLayer)){
					if (direction.x > 0) {		
						sprite.SetSizeXZ(spriteSize,spriteSize);
					} else {
						sprite.SetSizeXZ(-spriteSize,spriteSize);
					}
					body.AddForce(new Vector3(direction.x - body.velocity.x,0,0) * Time.deltaTime * 1000);
				} else {
					if (!Physics.Raycast(new Ray(transform.position + Vector3.down * 3 , movement), out hitForward, 6, groundLayer)) {
						body.AddForce(new Vector3((direction.x - body.velocity.x)/10,4,0) * Time.deltaTime * 1000);
					}
				}
				playerControlled = true;	
			}
		}
	}
	
	/// <summary>
	/// Stop does not interrupt Jump or Attack; Rest interrupts anything except death.
	/// </summary>
	public void Stop() {
		if ((action != ActionType.Jump) && (action != ActionType.Attack) && (!dead)) {
			action = ActionType.Idle;
		}
	}
	
	public void Rest() {
		if (!dead) {
			action = ActionType.Idle;
		}
	}
	
	/// <summary>
	/// Zeroing both frame and counter times the shot to exactly one frameRate after the call.
	/// </summary>
	public void Attack(Vector3 point) {
		if (!dead) {
			targetPosition = point;
			frame = 0;
			counter = 0;
			Animate();
			action = ActionType.Attack;			
			if (point.x > transform.position.x) {		
				sprite.SetSizeXZ(spriteSize,spriteSize);
			} else {
				sprite.SetSizeXZ(-spriteSize,spriteSize);
			}			
			
			// A CoolDown receiver on the same object, such as Enemy's, restarts here and again
			// when the shot fires.
			gameObject.SendMessage("CoolDown");
		}
	}
	
	private bool Shoot() {
		RaycastHit propHit, charHit;
		
		float distanceToTarget = Mathf.Abs(targetPosition.x - transform.position.x);
		
		// Mathf.Sign returns 1 for zero, so a target directly above or below is shot at to the
		// right.
		Vector3 direction = Vector3.right * Mathf.Sign(targetPosition.x - transform.position.x);
		
		Ray rayShoot = new Ray(transform.position + Vector3.up * 1, direction);
		
		// 1000 marks "no hit". Distances are measured between the hit colliders' transforms, not
		// the hit points.
		float distancePropHit = 1000;
		float distanceCharHit = 1000;
		if (Physics.Raycast(rayShoot, out propHit, 80, groundLayer)){
			distancePropHit = Mathf.Abs( propHit.collider.transform.position.x - transform.position.x );			
		}
		if (Physics.Raycast(rayShoot, out charHit, 80, playerLayer)){
			distanceCharHit = Mathf.Abs( charHit.collider.transform.position.x - transform.position.x );			
		}
		if ((distanceCharHit < 150) || (distancePropHit < 150)) {
			// The nearer hit wins and a tie goes to the prop. A character gets DamageLaser with
			// the unit direction as its velocity, and a prop gets knocked with force 60.
			if (distanceCharHit < distancePropHit) {
				Collider collider = charHit.collider;
				Character hitChar = (Character)collider.GetComponent(typeof(Character));
				if (hitChar != null) hitChar.DamageLaser(direction);
				Map.DrawBeam(transform.position + Vector3.up * 1 + direction, charHit.point + direction * 2);
				
			} else {
				Collider collider = propHit.collider;
				Prop hitProp = (Prop)collider.GetComponent(typeof(Prop));
				if (hitProp != null) hitProp.Knock(rayShoot.direction * 60);
				Map.DrawBeam(transform.position + Vector3.up * 1 + direction, propHit.point + direction * 2);
			}
		} else {
			Debug.Log("Shooting " + distanceToTarget + " target " + targetPosition);
			// A miss still draws a 70-unit beam.
			Map.DrawBeam(transform.position + Vector3.up * 1 + direction, transform.position + Vector3.up + direction * 70);
		}
			
		return true;
	}
	
	public void Damage(Vector3 direction) {
		Sound.PlaySound(SoundType.No, 0.4f);
		body.velocity = direction;
		dead = true;
		// The death of a non-evil character also blocks the elevator.
		if (!evil) Player.canUseElevator = false;
		action = ActionType.Die;
		frame = 0;	
		// A counter of -0.2 delays the first death frame by 0.2 s plus one frameRate. Only this
		// death type resets dieTime; fire and laser deaths keep the current value.
		counter = -0.2f;	
		dieTime = 1.7f;
		Animate();
	}
	
	public void DamageFire(Vector3 direction) {
		Sound.PlaySound(SoundType.Missile, 0.4f);
		body.velocity = direction;
		dead = true;
		if (!evil) Player.canUseElevator = false;
		action = ActionType.DieFire;
		frame = 0;	
		counter = -0.2f;
		Animate();
	}
	
	public void DamageLaser(Vector3 direction) {
		body.velocity = direction;
		dead = true;
		if (!evil) Player.canUseElevator = false;
		action = ActionType.DieLaser;
		frame = 0;	
		counter = -0.2f;
		Animate();
	}
	
	public void Jump() {
		if (!dead && touchingGround) {
			Sound.PlaySound(SoundType.Laser, 0.6f);
			touchingGround = false;
			action = ActionType.Jump;
			// The upward velocity replaces the horizontal speed entirely.
			body.velocity = Vector3.up * 74;
			
			RaycastHit hitBelow;
			Ray rayBelow = new Ray(transform.position, Vector3.down);
			if (Physics.Raycast(rayBelow, out hitBelow, 15, groundLayer))
			{
				// The velocity was just set to 74, so the push sent to the ground below is (0,
				// -88.8, 0).
				hitBelow.collider.SendMessage("Push", new Vector3(0, -74 - body.velocity.y * 0.2f,0 ),SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	void Explode() {
		// Fire deaths skip the blood or sparks effects but are still removed.
		if ((action == ActionType.Die) || (action == ActionType.DieLaser)){
			if (evil) {
				Map.Particles(transform.position,90);
				Map.SmokeBig(transform.position,44);
				Map.Electric(transform.position, 17);
				Sound.PlaySound(SoundType.Explode, 0.6f);
			} else {
				
				Map.Blood(transform.position - Vector3.up * 2, 40);
				Map.BloodPixels(transform.position - Vector3.up * 2, 60);
				Sound.PlaySound(SoundType.Explode, 0.6f);
			}
		}
		Map.CharacterDeath(this);
		spriteManager.HideSprite(sprite);
		gameObject.active = false;
		canExplode = false;
	}
	
	public void Knock(Vector3 force) {
		// Update has no Fall branch, so no damping or landing runs and the sprite cell freezes
		// until Walk or Jump changes the state.
		action = ActionType.Fall;
		body.WakeUp();
		body.velocity += force;
	}
	
	void OnTriggerEnter(Collider other) {
		// Acid kills evil characters too; fire hurts only non-evil ones.
		if (other.CompareTag("DeathAcid")) {
			if (dead == false) DamageFire(Vector3.up * 40 + Vector3.right* body.velocity.x * 0.5f);
		} else if ((other.CompareTag("DeathFire"))&&(!evil)) {
			if (dead == false) DamageFire(Vector3.up * 30 + (transform.position-other.transform.position).normalized * 20);
		} else if (other.CompareTag("DeathSpikes")) {
			if (dead == false) Damage(Vector3.up * 30 + (transform.position - other.transform.position).normalized * 20);
		} else if (other.CompareTag("DeathLaser")) {			
			if (dead == false) other.transform.parent.SendMessage("Shoot");			
		} else if (other.CompareTag("Spikes")) {			
			if (dead == false) other.SendMessage("Switch",true);			
		} else if ((other.CompareTag("Elevator")) && (!evil)) {		
			if (dead == false) other.SendMessage("Switch",true);
		} else if ((other.CompareTag("Turret")) && (dead == false) && (!evil)) {		
			other.SendMessage("Switch",true);
			other.SendMessage("ActivateTurret", this);
		} else if ((other.CompareTag("ElevatorEnter")) && (!evil)) {			
			if (dead == false) Player.canUseElevator = true;
		}
	}
	
	/// <summary>
	/// Leaving ElevatorEnter or Elevator resets them even for dead characters; Spikes and Turret
	/// reset only for living ones.
	/// </summary>
	void OnTriggerExit(Collider other) {
		if (other.CompareTag("Spikes")) {			
			if (dead == false) other.SendMessage("Switch",false);			
		} else if ((other.CompareTag("ElevatorEnter")) && (!evil)) {					
			Player.canUseElevator = false;
		} else if ((other.CompareTag("Turret")) && (dead == false) && (!evil)) {		
			other.SendMessage("Switch",false);
			other.SendMessage("DeactivateTurret");
		} else if ((other.CompareTag("Elevator")) && (!evil)) {		
			other.SendMessage("Switch",false);
		}
	}
}
