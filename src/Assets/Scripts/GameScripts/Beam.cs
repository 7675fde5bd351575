using UnityEngine;

public class Beam : MonoBehaviour
{
	public LineRenderer line;
	public float time = 0.4f;
	private float counter;

	public void Setup(Vector3 startPos, Vector3 endPos)
	{
		line.SetVertexCount(2);
		line.SetPosition(0, startPos);
		line.SetPosition(1, endPos);
		line.SetWidth(8f, 8f);
	}

	private void Update()
	{
		counter += Time.deltaTime;

		if (counter < time)
		{
			// For example, with time 0.4, at counter 0.1 the width is 8 × 0.75 = 6.
			line.SetWidth(8f * (1f - counter/time), 8f * (1f - counter / time));
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
}
