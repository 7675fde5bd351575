/*
 * Drives the Character on the same object as a patrolling shooter. After idling for thinkTime, it
 * picks a random x near startX and walks toward it. It stops within 2 units, after giveUpTime, or
 * after half that time when within 10 units. When the shot cooldown has passed and the player is
 * within 50 horizontally and 5 vertically, it attacks. CoolDown, called both here and by
 * Character's messages, pauses wandering and restarts the cooldown.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {	
	float counter = 0;
	float thinkTime = 1;
	
	bool atDestination = true;
	
	float targetX, startX;
	
	Character playerCharacter;
	Character character;
	
	float shootCooldown = 2;
	float giveUpCounter = 0;
	float giveUpTime = 8;
	
	public float movementRadius = 30f;
	public bool resetPosition = false;
	
	void Awake () {
		character = (Character)gameObject.GetComponent(typeof(Character));
		GameObject temp = GameObject.Find("PlayerCharacter");
		playerCharacter = (Character) temp.GetComponent(typeof(Character));
		
		targetX = startX = transform.position.x;
	}
	
	// Update is called once per frame
	void Update () {		
		if (!character.dead) {
			float deltaTime = Time.deltaTime;
			if (atDestination) {
				counter += deltaTime;
				if (counter > thinkTime) {
					counter -= thinkTime;
					// The offset size is random within movementRadius, scaled by
					// Math.RandomNegativePositive().
					targetX =startX + UnityEngine.Random.value*movementRadius*Math.RandomNegativePositive();
					atDestination = false;
					giveUpCounter = 0;
				}
			} else {
				giveUpCounter+=deltaTime;
				float distance = Mathf.Abs(targetX - transform.position.x);
				
				if (distance > 2) {
					// The constant ±12 becomes the horizontal speed that Walk pushes toward.
					character.Walk(new Vector3(Mathf.Sign(targetX - transform.position.x)*12f,0,0) );
					if (giveUpCounter > giveUpTime) {
						character.Stop();
						atDestination = true;
					} else if ((distance < 10) && (giveUpCounter > giveUpTime * 0.5f)) {
						character.Stop();
						atDestination = true;
					}
				} else {
					character.Stop();
					atDestination = true;
				}
			}
			if (shootCooldown>0) {
				shootCooldown-=deltaTime;
			} else {
				if (!playerCharacter.dead) { 
					
					if (Mathf.Abs(playerCharacter.transform.position.x - transform.position.x) < 50) {
						if (Mathf.Abs(playerCharacter.transform.position.y - transform.position.y) < 5) {
							CoolDown();
							character.Attack(playerCharacter.transform.position);
						}
					}
				}
			}			
		}
	}
	
	public void Investigate(Vector3 position) {
		// Noise only redirects enemies within 45 units horizontally and 10 vertically.
		if (Mathf.Abs(transform.position.x - position.x) < 45*1)
		{
			if (Mathf.Abs(transform.position.y - position.y) < 10*1) {
				counter = 0;
				giveUpCounter = 0;
				targetX = position.x;
				atDestination = false;
				giveUpCounter = 0;
			}
		}
	}	
	
	public void ResetPosition() {
		// The patrol centre moves only when resetPosition is enabled.
		if (resetPosition) {
			startX = transform.position.x;
		}
	}
	
	public void CoolDown() {
		shootCooldown = 1;
		// A counter of -1 makes the next wander wait thinkTime + 1 = 2 seconds. Setting
		// atDestination stops further Walk calls.
		counter = -1;
		atDestination = true;
	}
}
