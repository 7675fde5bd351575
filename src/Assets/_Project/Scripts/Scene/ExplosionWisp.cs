/*
 * Moves an invisible particle source that slows over time, emits emitCount particles every
 * emitInterval seconds, and destroys itself after life seconds. Setup must supply the emitter
 * before Update first emits.
 */
using UnityEngine;

public class ExplosionWisp : MonoBehaviour {
	
	Vector3 velocity;
	ParticleEmitter pEmitter;
	float counter;
	
	float velocitySlowdown = 1f;
	float emitInterval = 0.04f;
	int emitCount = 2;
	
	float life = 0.5f;
	
	public void Setup(ParticleEmitter pEmitter, float emitInterval, int emitCount, float life, Vector3 velocity, float velocitySlowdown) {
		this.life = life;
		this.pEmitter = pEmitter;
		this.emitCount = emitCount;
		this.emitInterval = emitInterval;
		this.velocity = velocity;
		this.velocitySlowdown = velocitySlowdown;
		counter = 0;
	}
	
	void Emit() {
		pEmitter.transform.position = transform.position;
		pEmitter.Emit(emitCount);
	}
	
	// Update is called once per frame
	void Update () {
		float deltaTime = Time.deltaTime;
		
		transform.position += velocity * deltaTime;
		// For example, a slowdown of 2 at 60 fps scales speed by about 0.967 per frame.
		velocity *= 1-deltaTime * velocitySlowdown;
		
		counter += deltaTime;
		if (counter > emitInterval) {
			counter-=emitInterval;
			Emit();
		}
		
		life -= deltaTime;
		if (life <= 0) {
			Destroy(gameObject);
		}
	}
}
