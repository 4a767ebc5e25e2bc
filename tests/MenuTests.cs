/*
 * Drives the Menu level through Play.Run with typed commands (waits, clicks, key presses, slider
 * moves), then checks the printed screen dumps, sound lists and a few statics for each menu path:
 * intro, licence check, help, options, credits, highscores, exit and starting a game. Each test
 * starts with its own empty PlayerPrefs file and the menu set to open on the main menu. Within one
 * test, later runs reuse that prefs file, which is how saved options carry over from one run to
 * the next.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this gives each test a new prefs file and
	/// resets the static menu start before it runs.
	/// </summary>
	public MenuTests()
	{
		Play.FreshPrefs();
		Persistent.ingameMenu = Persistent.MENUSTART_MAINMENU;
	}

	[Fact]
	public void IntroLogoGivesWayToTheMainMenuWithTitleMusic()
	{
		Persistent.ingameMenu = Persistent.MENUSTART_INTRO;
		string output = Play.Run("Menu", "wait 1", "screen", "sounds", "press mouse0", "wait 0.2", "screen", "sounds");
		// Only the output before the mouse press is checked for the logo, the absent menu and the
		// intro sound.
		string intro = output.Substring(0, output.IndexOf("> press mouse0"));
		Assert.Contains("texture menu [466,820 489x140]", intro);
		Assert.DoesNotContain("START GAME", intro);
		Assert.Contains("SakariIntro", intro);
		string menu = Play.LastScreen(output);
		foreach (string caption in new[] { "START GAME", "HELP", "OPTIONS", "CREDITS", "HIGHSCORES", "EXIT" })
			Assert.Contains("button \"" + caption + "\"", menu);
		Assert.Contains("sounds: Title01", output);

		// Set again for a second run with no press, which checks that the intro also gives way to
		// the menu by itself within 5.2 seconds.
		Persistent.ingameMenu = Persistent.MENUSTART_INTRO;
		Assert.Contains("button \"START GAME\"", Play.LastScreen(Play.Run("Menu", "wait 5.2", "screen")));
	}

	[Fact]
	public void LicenceCheckIsRefused()
	{
		string output = Play.Run("Menu", "wait 0.1", "screen", "wait 3", "screen");
		// The refusal is already printed in the 0.1 second screen, before the three-second wait.
		Assert.Contains("Could not authenticate.", output.Substring(0, output.IndexOf("> wait 3")));
		string screen = Play.LastScreen(output);
		Assert.Contains("window \"Authenticating...\"", screen);
		Assert.Contains("Could not authenticate.", screen);
		Assert.False(GameObject.Find("Authentication").GetComponent<MenuScript>().menuBool);
	}

	[Fact]
	public void HelpShowsControlsThenGameplayThenReturns()
	{
		// Two clicks on Next pass through both help pages, so the last screen is back at the main
		// menu.
		string output = Play.Run("Menu", "wait 0.1", "click HELP", "wait 0.1", "screen", "click Next", "wait 0.1", "screen", "click Next", "wait 0.1", "screen");
		Assert.Contains("window \"CONTROLS\"", output);
		Assert.Contains("texture help-controls", output);
		Assert.Contains("window \"GAMEPLAY\"", output);
		Assert.Contains("button \"START GAME\"", Play.LastScreen(output));
	}

	[Fact]
	public void OptionsAreSavedOnBackLoadedNextRunAndRestoredToDefaults()
	{
		// This run only changes the options and saves them by clicking Back; the next run reads
		// them back from the same prefs file.
		Play.Run("Menu", "wait 0.1", "click OPTIONS", "wait 0.1", "slider 1 0.8", "slider 2 0.25", "wait 0.1",
			"click Invert Vertical Mouse Movement", "wait 0.1", "click Back", "wait 0.1");
		string screen = Play.LastScreen(Play.Run("Menu", "wait 0.1", "click OPTIONS", "wait 0.1", "screen"));
		Assert.Contains("slider 1 = 0.80", screen);
		Assert.Contains("slider 2 = 0.25", screen);
		Assert.Contains("toggle [x] \"Invert Vertical Mouse Movement\"", screen);
		// The volume shows that slider 1 sets the listener volume after loading, not only the
		// saved value.
		Assert.Equal(0.8f, AudioListener.volume, 3);

		screen = Play.LastScreen(Play.Run("Menu", "wait 0.1", "click OPTIONS", "wait 0.1", "click Restore Defaults", "wait 0.1", "screen", "click Back", "wait 0.1"));
		Assert.Contains("slider 1 = 0.50", screen);
		Assert.Contains("toggle [ ] \"Invert Vertical Mouse Movement\"", screen);
		Assert.Contains("float:0.5", File.ReadAllText(Play.PrefsFile));
	}

	[Fact]
	public void CreditsScrollAndGoBack()
	{
		string output = Play.Run("Menu", "wait 0.1", "click CREDITS", "wait 1", "screen", "wait 1", "screen", "click Back", "wait 0.1", "screen");
		Assert.Contains("window \"CREDITS\"", output);
		MatchCollection scrolled = Regex.Matches(output, "scrollview at (\\d+)");
		Assert.Equal(2, scrolled.Count);
		// Screens one second apart: the first scroll offset falls between 4 and 9, and the second
		// is more than 4 beyond it, so scrolling continues.
		Assert.InRange(int.Parse(scrolled[0].Groups[1].Value), 4, 9);
		Assert.True(int.Parse(scrolled[1].Groups[1].Value) > int.Parse(scrolled[0].Groups[1].Value) + 4);
		Assert.Contains("Thank you for playing our game", output);
		Assert.Contains("button \"START GAME\"", Play.LastScreen(output));
	}

	[Fact]
	public void HighscoresAreSeededWhenThePrefsAreEmpty()
	{
		string output = Play.Run("Menu", "wait 0.1", "click HIGHSCORES", "wait 0.1", "screen", "click Back", "wait 0.1", "screen");
		string table = output.Substring(output.IndexOf("> screen"));
		string[] names = { "Elisha", "Peppin", "Merlin", "Alex", "Nole", "Elselin", "Maz", "Mary", "Clair", "Ann" };
		int at = 0;
		for (int i = 0; i < 10; i++)
		{
			// Searching on from the last match makes the ten names appear in order, each followed
			// by its score from 10 down to 1. A miss gives -1 and fails the assert.
			at = table.IndexOf("label \"" + names[i] + "\"\n  label \"" + (10 - i) + "\"", at);
			Assert.True(at > 0, names[i]);
		}
		Assert.Contains("button \"START GAME\"", Play.LastScreen(output));
	}

	[Fact]
	public void ExitEndsTheHost()
	{
		string output = Play.Run("Menu", "wait 0.1", "click EXIT", "wait 1", "screen");
		// Exit ends the run on "quit", so the screen command after it is never reached.
		Assert.EndsWith("quit\n", output.Replace("\r", ""));
		Assert.DoesNotContain("> screen", output);
	}

	[Fact]
	public void StartGameGoesThroughDifficultyAndStoryToLoading()
	{
		string output = Play.Run("Menu", "wait 0.1", "click START GAME", "wait 0.1", "screen", "click BACK", "wait 0.1", "screen",
			"click START GAME", "wait 0.1", "click HARD", "wait 0.1", "screen", "press mouse0", "wait 0.1", "screen", "wait 5.1", "screen",
			"press mouse0", "wait 0.04", "screen");
		// Index 0 holds the output before the first screen. Screens 1 to 6 are the difficulty
		// choice, the main menu after BACK, the three story pages and Loading.
		string[] screens = Play.Screens(output);
		Assert.Contains("button \"VETERAN\"", screens[1]);
		Assert.Contains("button \"START GAME\"", screens[2]);
		Assert.Contains("texture story1", screens[3]);
		Assert.Contains("texture story2", screens[4]);
		Assert.Contains("texture story3", screens[5]);
		Assert.Contains("label \"Loading...\"", screens[6]);
		Assert.Equal(Persistent.DIFF_HARD, Persistent.difficulty);
	}
}
