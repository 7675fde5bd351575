/*
 * Moves an object drawn by a sprite toward a fixed point, or toward a transform it follows, at a
 * set speed per second. Setup must be called before the first Update: it registers the sprite with
 * the manager named SpriteManagerEntities and makes the current position the destination.
 */
using UnityEngine;

public class Ship : MonoBehaviour {
	
	SpriteManager spriteManager;
	Sprite sprite;
	
	public int spriteStart = 0;
	public int spriteRow = 0;
	public int spritePixels = 16;
	public float speed = 20;
	
	Vector3 destination;
	Transform target;
	
	public void Setup() {
		GameObject temp = GameObject.Find("SpriteManagerEntities");
		spriteManager = temp.GetComponent(typeof(SpriteManager)) as SpriteManager;
		sprite = spriteManager.AddSprite(gameObject, spritePixels, spritePixels, spriteStart * spritePixels, (spriteRow+1)*spritePixels, spritePixels, spritePixels);
		destination = transform.position;
	}
	
	public void SetDestination(Vector3 pos) {
		target = null;
		destination = pos;
	}
	
	public void SetDestination(Transform target) {
		this.target = target;
	}
	
	// Update is called once per frame
	void Update () {
		if (target != null) destination = target.position;
		Vector3 way = destination - transform.position;
		float step = speed * Time.deltaTime;
		// Within one frame's step, it lands exactly on the destination instead of stepping past
		// it.
		if (way.magnitude <= step) transform.position = destination;
		else transform.position += way.normalized * step;
		sprite.Transform();
	}
}
