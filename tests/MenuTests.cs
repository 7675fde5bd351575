/*
 * Checks the menu and intro scenes and the services behind them: the blinking title over menu
 * music, high scores saved in PlayerPrefs, tilde moving on a scene, sound off and on, and language
 * texts. Each test that loads a scene starts from Play.NewGame, which gives it a new temporary
 * PlayerPrefs file. The sound test also starts the built example as its own dotnet process on that
 * same file, to see that the setting saved there holds on a new start.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using LMGame;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static AudioSource[] Sources => Play.All<AudioSource>();

	[Fact]
	public void TitleBlinksPressTildaOverMenuMusicAndTildeLoadsTheIntro()
	{
		Play.NewGame(0);
		Play.Run("wait 40");
		int shown = Engine.drawn.Where(d => d.what.Contains("PRESS TILDA")).Select(d => d.frame).Distinct().Count();
		// Blinking means some frames of the 40 draw PRESS TILDA and some do not, so from 1 to 39.
		Assert.InRange(shown, 1, 39);
		Assert.True(Play.Drawn("Box textureLogo"));
		Assert.Contains(Sources, s => s.isPlaying && s.loop && s.clip.name == "musicMenu");
		Play.Run("~");
		Assert.Equal(1, Engine.scene);
	}

	[Fact]
	public void HighScoresStaySortedAfterTheMenuLoadsAgainWithoutZerosAndAtMostSixteen()
	{
		Play.NewGame(0);
		MainMenu.InsertScore("ann", 30);
		MainMenu.InsertScore("bob", 50);
		MainMenu.InsertScore("cid", 0);
		Application.LoadLevel(0);
		Play.Run("wait 1");
		// After the menu reloads, the scores read back in descending order: 50, 30, 0.
		Assert.Equal(new[] { 50, 30, 0 }, new[] { 0, 1, 2 }.Select(i => PlayerPrefs.GetInt("Score" + i)));
		Assert.Equal("bob", PlayerPrefs.GetString("Name0"));
		// Seventeen scores from 100 to 1700 overfill the sixteen slots: slot 0 holds 1700, slot 15
		// holds 200, and slot 16 reads 0.
		for (int i = 1; i <= 17; i++) MainMenu.InsertScore("p" + i, i * 100);
		Assert.Equal(1700, PlayerPrefs.GetInt("Score0"));
		Assert.Equal(200, PlayerPrefs.GetInt("Score15"));
		Assert.Equal(0, PlayerPrefs.GetInt("Score16"));
	}

	[Fact]
	public void IntroResetsTheLevelNumberAndTildeLoadsItsNextLevel()
	{
		Play.NewGame(0);
		PlayerPrefs.SetInt("_CUR_LEVEL_NUM", 3);
		Play.Run("~");
		Assert.Equal(1, Engine.scene);
		// The intro sets the level number stored as 3 back to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("_CUR_LEVEL_NUM"));
		Play.Run("~");
		Assert.Equal(2, Engine.scene);
	}

	[Fact]
	public void SoundOffStopsMusicMutesEffectsAndTheNextStartBeginsMuted()
	{
		Play.NewGame(0);
		Play.Run("wait 1");
		Engine.Clear();
		Sound.PlaySound(SoundType.Hit, 0.5f);
		Assert.Matches("^effectHit[123] volume 0.5 ", Assert.Single(Engine.sounds));
		try
		{
			Sound.SoundOff();
			Sound.PlaySound(SoundType.Hit, 0.5f);
			// Still the one earlier sound: after SoundOff, play adds no record.
			Assert.Single(Engine.sounds);
			Assert.DoesNotContain(Sources, s => s.isPlaying);
			// The child reads the same PlayerPrefs file, so a menu without musicMenu shows the off
			// setting was saved.
			string output = StartExample(PlayerPrefs.path, "wait 2\n");
			Assert.Contains("scene 0 MainMenu", output);
			Assert.DoesNotContain("musicMenu", output);
		}
		finally
		{
			// In finally, so a failed check still turns sound back on for later tests.
			Sound.SoundOn();
		}
		Assert.Contains(Sources, s => s.isPlaying && s.clip.name == "musicMenu");
		// Sound on is saved as soundon 2.
		Assert.Equal(2, PlayerPrefs.GetInt("soundon"));
	}

	static string StartExample(string prefs, string input)
	{
		// Runs Example.dll from the test's output folder with the prefs path as its argument;
		// closing standard input after writing ends the example's read loop so it exits.
		var start = new ProcessStartInfo("dotnet", $"Example.dll \"{prefs}\"") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = System.AppContext.BaseDirectory };
		using var example = Process.Start(start);
		example.StandardInput.Write(input);
		example.StandardInput.Close();
		string output = example.StandardOutput.ReadToEnd();
		example.WaitForExit();
		return output;
	}

	[Fact]
	public void TextsLoadFromResourcesInTheSystemLanguage()
	{
		var culture = CultureInfo.CurrentCulture;
		try
		{
			GameRes.Init();
			var texts = LMMonoSignleton<LocManager>.GetInstance();
			CultureInfo.CurrentCulture = new CultureInfo("en-GB");
			// GetText chooses the language from the current culture when it is called, so
			// switching culture between calls switches the text.
			Assert.Equal("PRESS TILDA", texts.GetText(enLanguage.PRESS_TILDA));
			CultureInfo.CurrentCulture = new CultureInfo("zh-CN");
			Assert.Equal("按波浪键", texts.GetText(enLanguage.PRESS_TILDA));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
