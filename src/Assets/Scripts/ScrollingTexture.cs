/*
 * Scrolls the renderer's main texture offset each frame at the set speeds, starting each moving
 * axis at a random offset so copies look out of step.
 */
using UnityEngine;
 
public class ScrollingTexture: MonoBehaviour {
	MeshRenderer mRenderer;
	public float xSpeed = 0.2f;
	public float ySpeed = 0.0f;
	private float x = 0.0f;
	private float y = 0.0f;
 
	void Start () 
	{
		// Assumes a MeshRenderer on this object; Update writes its material every frame.
		mRenderer =  GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		
		// set random starting position:
		if (xSpeed != 0.0f)
			x = Random.value;
		else
			x = mRenderer.material.mainTextureOffset.x;
		
		if (ySpeed != 0.0f)
			y = Random.value;
		else
			y = mRenderer.material.mainTextureOffset.y;
	}
	
	void Update () 
	{
		x += xSpeed * Time.deltaTime;
		y += ySpeed * Time.deltaTime;
		
		mRenderer.material.mainTextureOffset = new Vector2(x,y);
	}
}
