/*
 * Resets the stored current level to 1 when this object starts.
 */
using UnityEngine;

public class ResetGame : MonoBehaviour
{
    private void Start()
    {
        PlayerPrefs.SetInt("_CUR_LEVEL_NUM",1);
    }

    private void Update()
    {
    }
}
