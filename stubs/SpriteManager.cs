// Stand-in for SpriteManager, the sprite batcher: a small working replacement written from its callers,
// not the package's code. It keeps each sprite's frame (UV), size and place; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	// the size of the manager's texture, in pixels, set by the scene
	public int textureWidth = 1024;
	public int textureHeight = 1024;
	public readonly List<Sprite> sprites = new List<Sprite>();

	public Sprite AddSprite(GameObject client, float width, float height, int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight, bool billboarded = false)
	{
		var sprite = new Sprite { client = client, width = width, height = height, lowerLeftUV = PixelCoordToUVCoord(leftPixelX, bottomPixelY) };
		sprite.Transform();
		sprites.Add(sprite);
		return sprite;
	}

	// pixels are counted from the top left of the texture, UV from its bottom left
	public Vector2 PixelCoordToUVCoord(int x, int y) => new Vector2(x / (float)textureWidth, 1 - y / (float)textureHeight);

	public void HideSprite(Sprite sprite) => sprite.hidden = true;
	public void RemoveSprite(Sprite sprite) => sprites.Remove(sprite);
}

public class Sprite
{
	public GameObject client;
	public Vector2 lowerLeftUV;
	public float width, height;
	public bool hidden;
	public Vector3 position;

	// a negative width mirrors the sprite
	public void SetSizeXY(float width, float height) { this.width = width; this.height = height; }
	public void SetSizeXZ(float width, float height) { this.width = width; this.height = height; }
	public void Transform() => position = client.transform.position;
}
