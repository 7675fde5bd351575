/*
 * Spawns a small bubble every rate seconds at y -66 and a big one every bigRate seconds at y -70,
 * each at a random x between startX and endX.
 */
using System;
using UnityEngine;

public class Bubbles : MonoBehaviour
{
	private float counter;
	private float bigCounter;
	public float startX = -20f;
	public float endX = 20f;
	public float rate = 0.1f;
	public float bigRate = 0.3f;

	private void Update()
	{
		counter += Time.deltaTime;
		if (counter > rate)
		{
			// Subtracting rather than zeroing keeps the leftover time, so the average spawn rate
			// holds despite uneven frame times.
			counter -= rate;
			Map.Bubbles(new Vector3(startX + (endX - startX) * UnityEngine.Random.value, -66f, 0), 1);
		}

		bigCounter += Time.deltaTime;
		if (bigCounter > bigRate)
		{
			bigCounter -= bigRate;
			Map.BubblesBig(new Vector3(startX + (endX - startX) * UnityEngine.Random.value, -70f, 0), 1);
		}
	}
}
