/*
 * Moves a spinning 16-pixel debris sprite that drifts and slows, trails particles when it has an
 * emitter, and removes itself after its life runs out. Setup runs once and must come before the
 * first Update, which uses the sprite.
 */
using UnityEngine;

public class Debri : MonoBehaviour {
	
	SpriteManager spriteManager;
	Sprite sprite;
	
	ParticleEmitter pEmitter;
	
	public int spriteStart = 0;
	public int spriteRow = 7;
	public int spriteFrames = 3;
	public float frameRate = 0.066f; // 15 fps
	
	float counter = 0;
	float emitInterval = 0.04f;
	int emitCount = 2;
	
	Vector3 velocity;
	float angularVelocity = 90;
	float angle = 0;
	
	float life = 3;
	
	bool isSetup = false;
	
	// Update is called once per frame
	void Update () {
		float deltaTime = Time.deltaTime;
		
		if (pEmitter!=null) {
			counter += deltaTime;
			// With a 0.04 interval at 60 fps, two emits happen about every third frame.
			if (counter>=emitInterval) {
				counter-=emitInterval;
				Emit();			
			} 
		}
		
		angle+=angularVelocity * deltaTime;
		transform.eulerAngles = new Vector3(0,0,angle);
		transform.position += velocity * deltaTime;
		// At 60 fps, speed is scaled by about 0.983 per frame.
		velocity *= 1-deltaTime;
		sprite.Transform();
		
		life-=deltaTime;
		if (life<0) {
			spriteManager.RemoveSprite(sprite);
			Destroy(gameObject);
		}
	}
	
	void Emit() {
		pEmitter.transform.position = transform.position;
		pEmitter.Emit(emitCount);
	}
	
	public void Setup(SpriteManager spriteManager, ParticleEmitter pEmitter, float emitInterval, int emitCount, float life, Vector3 velocity) {
		if (!isSetup) {
			isSetup = true;
			this.pEmitter = pEmitter;
			this.emitInterval = emitInterval;
			this.emitCount = emitCount;
			this.life = life;
			this.velocity = velocity;
			// The spin rate is a random value from -180 to 180 degrees per second.
			angularVelocity = UnityEngine.Random.value * 360 - 180;
			angle = UnityEngine.Random.value * 360;
			this.spriteManager = spriteManager;
			sprite = spriteManager.AddSprite(gameObject, 16, 16, spriteStart * 16, (spriteRow+1)*16, 16, 16);
		}
	}
}
