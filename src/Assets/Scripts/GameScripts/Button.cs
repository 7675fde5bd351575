/*
 * Drives a 24×24 button sprite cut from the sheet held by the "SpriteManagerButtons" object. The
 * button's state is shown by a column in the spriteRow strip: spriteFrame for normal, +1 for
 * hover, +2 for pressed and +3 for disabled. Awake finds the manager, and Setup creates the sprite
 * once. Over, Out, Down, OtherDown and Enable then only move the UV offset. Down latches isDown
 * until OtherDown clears it, so Over and Out keep the pressed look in the meantime.
 */
using UnityEngine;

public class Button : MonoBehaviour
{
	private SpriteManager spriteManager;
	private Sprite sprite;
	public int spritePixels = 16;
	public int spriteRow;
	public int spriteFrame;
	public ButtonType type = ButtonType.None;
	private bool isDown;

	public bool isEnabled = true;
	public bool isSetup;

	public void Over()
	{
		if (!isDown)
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord((spriteFrame + 1) * spritePixels, (spriteRow + 1) * spritePixels);
	}

	public void Out()
	{
		if (isEnabled)
		{
			if (isDown)
			{
				sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord((spriteFrame + 2) * spritePixels, (spriteRow + 1) * spritePixels);
			}
			else
			{
				sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(spriteFrame * spritePixels, (spriteRow + 1) * spritePixels);
			}
		}
	}

	public void Down()
	{
		isDown = true;
		sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord((spriteFrame + 2) * spritePixels, (spriteRow + 1) * spritePixels);
	}

	public void OtherDown()
	{
		if (isEnabled)
		{
			isDown = false;
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(spriteFrame * spritePixels, (spriteRow + 1) * spritePixels);
		}
	}

	public void Enable(bool e)
	{
		if (e)
		{
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(spriteFrame * spritePixels, (spriteRow + 1) * spritePixels);
		}
		else
		{
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord((spriteFrame + 3) * spritePixels, (spriteRow + 1) * spritePixels);
		}
		isEnabled = e;
	}

	private void Awake()
	{
		var go = GameObject.Find("SpriteManagerButtons");
		spriteManager = go.GetComponent(typeof(SpriteManager)) as SpriteManager;
	}

	/// <summary>
	/// Guarded by isSetup, so an early call from another script and the later call from Start
	/// create only one sprite. Awake must already have found the manager.
	/// </summary>
	public void Setup(bool enabled)
	{
		if (!isSetup)
		{
			isSetup = true;
			sprite = spriteManager.AddSprite(
				gameObject,
				spritePixels,
				spritePixels,
				spriteFrame * spritePixels,
				(spriteRow + 1) * spritePixels,
				16,
				16,
				false);
			sprite.SetSizeXY(24f, 24f);
			sprite.lowerLeftUV = spriteManager.PixelCoordToUVCoord(spriteFrame * spritePixels, (spriteRow + 1) * spritePixels);
			// Enable overwrites the UV just set, so a button created disabled shows the +3 column
			// at once.
			Enable(enabled);
		}
	}

	private void Start()
	{
		Setup(true);
	}

	public void Move()
	{
		sprite.Transform();
	}

	public void Hide()
	{
		spriteManager.HideSprite(sprite);
	}
}
