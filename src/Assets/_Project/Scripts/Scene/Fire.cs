/*
 * Shows a flame sprite from the SpriteManagerProps sheet. Every 0.1 s it steps through
 * spriteFrames cells and spawns sparks and smoke. After time seconds it removes its sprite and
 * destroys itself.
 */
using UnityEngine;

public class Fire : MonoBehaviour {
	
	SpriteManager spriteManager;
	Sprite sprite;
	
	public int spriteStart = 1;
	public int spriteRow = 0;
	public int spriteFrames = 2;
	public int spritePixels = 48;
	public int spriteSize = 32;
	
	float counter = 0;

	int frame = 0;
	
	public float time = 3;
	float lifeTime = 0;
		
	void Start() {
		GameObject temp = GameObject.Find("SpriteManagerProps");
		spriteManager = temp.GetComponent(typeof(SpriteManager)) as SpriteManager;
		// Cells are 48 pixels in the sheet but drawn 32 units wide.
		sprite = spriteManager.AddSprite(gameObject, spriteSize, spriteSize, spriteStart * spritePixels, (spriteRow + 1) * spritePixels, spritePixels, spritePixels);

		transform.eulerAngles = Vector3.zero;
	}
	
	void Update () {
		float deltaTime = Time.deltaTime;
		counter+=deltaTime;
		lifeTime += deltaTime;
		
		if (lifeTime > time) {
			spriteManager.RemoveSprite(sprite);
			Destroy(gameObject);
		} else {
			
			if (counter > 0.1f) {
				counter -= 0.1f;
				frame++;			
				// With start 1 and 2 frames, the cells alternate 2, 1, 2, …, since frame is
				// incremented before use.
				int step = spriteStart + frame % spriteFrames;
				sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(step*spritePixels, (spriteRow + 1)*spritePixels);
				
				Map.FireSparks(transform.position, 2);
				Map.Smoke(transform.position,1);
			}
			// Rotation is forced back to zero every frame so the flame stays upright.
			transform.eulerAngles = Vector3.zero;
			sprite.Transform();
		}
	}
}
