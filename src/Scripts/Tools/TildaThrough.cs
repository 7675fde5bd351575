using UnityEngine;
using LMGame;

public class TildaThrough : MonoBehaviour {
	public int nextLevel = 5;
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetButtonDown ("Fire2")) {
            // nextLevel is a scene build index.
            Application.LoadLevel(nextLevel);
		}
	
	}
}
