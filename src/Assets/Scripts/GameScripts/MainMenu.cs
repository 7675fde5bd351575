/*
 * Shows the title screen and loads scene 1 when the "Fire2" input button is pressed. It also keeps
 * a static table of up to 16 high scores in PlayerPrefs. Awake loads the table when the stored
 * "Key" equals the version constant. Otherwise it clears all 16 slots and stores the new version.
 * Names and scores live in two parallel lists that InsertScore keeps index-aligned, inserting
 * before the first smaller score and writing back through SaveScores. InsertScore needs Awake to
 * have run first so that the lists exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public static string nameText = string.Empty;

	public GUIStyle styleNameText;
	public GUIStyle styleNamePrompt;
	public GUIStyle styleScoreText;
	public GUIStyle styleScoreHilight;
	public GUIContent styleButtonContent;
	public GUIStyle styleButtonStyle;
	public Texture textureLogo;
	public GUIStyle styleLogo;

	private bool mustEnterName;
	private const int key = 2;	// save data version; older save data is cleared
	private static List<string> names;
	private static List<int> scores;
	private static int lastScore;

	private bool nameIsKeyBoardFocussed;

	private void Awake()
	{
		if (PlayerPrefs.GetInt("Key") == key)
		{
			nameText = PlayerPrefs.GetString("LastName");
			scores = GetScores();
			names = GetNames();
		}
		else
		{
			nameText = string.Empty;
			names = new List<string>();
			scores = new List<int>();
			ClearScores();
			PlayerPrefs.SetInt("Key", key);
		}
	}

	private void Start()
	{
		Time.timeScale = 1f;
		Sound.AdjustPitch();
		Sound.PlayMusic(MusicType.Menu);
	}

	private void OnGUI()
	{
		GUI.Box(new Rect(Screen.width / 2 - 512, Screen.height / 2 - 520, 1024, 1024), textureLogo, styleLogo);

		// Round(time × 2) changes parity every half second, so the prompt is shown for 0.5 s and
		// hidden for 0.5 s.
		if (Mathf.Round(Time.time * 2) % 2 == 0)
		{
			GUI.TextArea(new Rect(Screen.width / 2 - 200, Screen.height / 2 + 100, 400, 80), "PRESS TILDA", styleNameText);
		}
	}

	private void Update()
	{
		if (Input.GetButtonDown("Fire2"))
		{

			Application.LoadLevel(1);

		}
	}

	private static List<string> GetNames()
	{
		List<string> savedNames = new List<string>();

		for (int j = 0; j < 16; j++)
		{
			// Only slots with a positive score count, so cleared slots are skipped. GetScores
			// applies the same test, which keeps the two lists aligned by index.
			if (PlayerPrefs.GetInt("Score" + j) > 0)
			{
				savedNames.Add(PlayerPrefs.GetString("Name" + j));
			}
		}

		return savedNames;
	}

	private static List<int> GetScores()
	{
		List<int> savedScores = new List<int>();
		for (int j = 0; j < 16; j++)
		{
			if (PlayerPrefs.GetInt("Score" + j) > 0)
			{
				savedScores.Add(PlayerPrefs.GetInt("Score" + j));
			}
		}
		return savedScores;
	}

	public static void InsertScore(string name, int score)
	{
		if (score <= 0)
			return;
		lastScore = score;

		bool inserted = false;

		if (scores.Count > 0)
		{
			for (int i = 0; i < scores.Count; i++)
			{
				// The strict > places a new score after existing equal ones. For example,
				// inserting 40 into [50, 30] gives [50, 40, 30]; a 17th entry is then dropped from
				// the end.
				if (score > scores[i])
				{
					scores.Insert(i, score);
					names.Insert(i, name);
					if (scores.Count > 16)
					{
						scores.RemoveAt(16);
						names.RemoveAt(16);
					}
					inserted = true;
					break;
				}
			}

			// A score that beats no entry is appended only while fewer than 16 are stored.
			if (!inserted && scores.Count < 16)
			{
				scores.Add(score);
				names.Add(name);
			}
		}
		else
		{
			scores.Add(score);
			names.Add(name);
		}
		SaveScores();
	}

	private static void SaveScores()
	{
		for (int i = 0; i < 16; i++)
		{
			// Slots beyond the list length keep whatever they held before.
			if (scores.Count > i)
			{
				PlayerPrefs.SetInt("Score" + i, scores[i]);
				PlayerPrefs.SetString("Name" + i, names[i]);
			}
		}
	}

	private static void ClearScores()
	{
		for (int i = 0; i < 16; i++)
		{
			PlayerPrefs.SetInt("Score" + i, 0);
			PlayerPrefs.SetString("Name" + i, string.Empty);
		}
	}
}
