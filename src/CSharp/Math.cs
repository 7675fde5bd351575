/*
 * Gives the sine from a 4096-entry table covering one turn in radians. SetupLookupTables must fill
 * the table first; angles are truncated to an entry, and negative ones are wrapped back into
 * range.
 */
using UnityEngine;

public class Math
{
	public const float PI2 = Mathf.PI * 2;
	private const int tableSize = 4096;
	private static float[] sines;

	public static void SetupLookupTables()
	{
		sines = new float[tableSize];
		for(int i = 0; i < tableSize; i ++)
		{
			sines[i] = (float)System.Math.Sin(PI2 * i / tableSize);
		}
	}

	// the point at that angle on a circle in the x-y plane
	public static Vector3 Point3OnCircle(float angle, float radius)
	{
		return new Vector3(Sin(angle + PI2 / 4) * radius, Sin(angle) * radius, 0);
	}

	public static float RandomNegativePositive()
	{
		return Random.value < 0.5f ? -1 : 1;
	}

	private static float Sin(float angle)
	{
		int i = (int)(angle / PI2 * tableSize) % tableSize;
		return sines[i < 0 ? i + tableSize : i];
	}
}
