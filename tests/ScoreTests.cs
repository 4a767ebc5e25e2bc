/*
 * Runs the Score level in scripted sessions, starting from a TotalScore placed in Persistent, and
 * checks the screens, sounds and saved prefs it produces. Won builds a won round with fixed bonus
 * counts. The constructor resets prefs for each test.
 */
using System.IO;
using Xunit;

public class ScoreTests
{
	public ScoreTests()
	{
		Play.FreshPrefs();
	}

	static TotalScore Won(int roundScore)
	{
		TotalScore total = new TotalScore();
		// The 50-point bonuses come to (10 + 20 + 3 + 2) x 50 = 1750, so each won round totals
		// 1000 + 1750 = 2750.
		total.roundScore = roundScore;
		total.timeLeft = 10;
		total.civiliansLeft = 20;
		total.maxKillchain = 3;
		total.chickens = 2;
		total.hasWon = true;
		return total;
	}

	[Fact]
	public void WonRoundRollsUpItsBonusesToTheTotal()
	{
		Persistent.totalScore = Won(1000);
		string output = Play.Run("Score", "wait 0.5", "screen", "wait 6", "screen", "sounds");
		// The text before "wait 6" holds only the screen taken at 0.5 s, which shows just the
		// round score.
		string early = output.Substring(0, output.IndexOf("> wait 6"));
		Assert.Contains("label \"ROUND SCORE\"", early);
		Assert.DoesNotContain("TOTAL SCORE", early);
		string screen = Play.LastScreen(output);
		Assert.Contains("label \"10 x 50\"", screen);
		Assert.Contains("label \"20 x 50\"", screen);
		Assert.Contains("label \"3 x 50\"", screen);
		Assert.Contains("label \"2 x 50\"", screen);
		Assert.Contains("TOTAL SCORE", screen);
		Assert.Contains("label \"2750\"", screen);
		Assert.Contains("texture bucket", screen);
		Assert.Contains("button \"Next\"", screen);
		Assert.Contains("Score_Time", output);
		Assert.Contains("Score_Final", output);
	}

	[Fact]
	public void HighscoreNameIsEnteredAndSaved()
	{
		Persistent.totalScore = Won(1000);
		// After 7 s, Next opens the name entry; the name is typed and confirmed with return, and
		// the last Next leads to the menu.
		string output = Play.Run("Score", "wait 7", "click Next", "wait 0.1", "screen", "type Legionnaire", "wait 0.1", "press return", "wait 0.1", "screen",
			"click Next", "wait 0.1", "screen");
		string[] screens = Play.Screens(output);
		Assert.Contains("textfield \"Player\" (focused)", screens[1]);
		Assert.Contains("Please enter your name...", screens[1]);
		Assert.Contains("label \"Legionnaire\"", screens[2]);
		Assert.DoesNotContain("Please enter your name...", screens[2]);
		Assert.Contains("button \"START GAME\"", screens[3]);
		// The score of 2750 is saved in slot 0, alongside the name that was typed.
		Assert.Contains("Name0\tstring:Legionnaire", File.ReadAllText(Play.PrefsFile));
		Assert.Contains("Score0\tint:2750", File.ReadAllText(Play.PrefsFile));
	}

	[Fact]
	public void LostRoundShowsTheTableAndTheScore()
	{
		// Only roundScore is set, so hasWon stays false and the round counts as lost.
		TotalScore lost = new TotalScore();
		lost.roundScore = 5;
		Persistent.totalScore = lost;
		string screen = Play.LastScreen(Play.Run("Score", "wait 0.2", "screen"));
		Assert.Contains("label \"Your score: 5\"", screen);
		// A lost round offers no name entry.
		Assert.DoesNotContain("textfield", screen);
	}
}
