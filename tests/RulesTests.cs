/*
 * Checks the game's rules directly rather than through a scripted session: where a new score lands
 * in the highscore table, how weapons reload from their reserve, how score events group into
 * chains, and where the drawer puts a rect. Each fact builds its objects itself and reads the
 * results straight from them.
 */
using UnityEngine;
using Xunit;

// the rules the jobs rest on, checked on their own
public class RulesTests
{
	public RulesTests()
	{
		// xUnit makes a new instance for each fact, so every test starts with fresh prefs and a
		// booted empty level.
		Play.FreshPrefs();
		Engine.RegisterLevel("Empty", () => { });
		Engine.Boot("Empty");
	}

	[Fact]
	public void HighscoreTableInsertsAtTheFirstLowerOrEqualScoreAndShiftsTheRest()
	{
		HighscoreTable table = new HighscoreTable(true, 7);
		// A 7 goes in at index 3, ahead of the existing "Alex 7", which moves down to 4.
		Assert.Equal(3, table.highscoreIndex);
		Assert.Equal("Player 7", Row(table, 3));
		Assert.Equal("Alex 7", Row(table, 4));
		Assert.Equal("Clair 2", Row(table, 9));

		// A score of 0 gets no row.
		Assert.Equal(-1, new HighscoreTable(true, 0).highscoreIndex);
		// With false, even a score of 100 is not inserted and the stored table shows as it is.
		HighscoreTable shown = new HighscoreTable(false, 100);
		Assert.Equal(-1, shown.highscoreIndex);
		Assert.Equal("Elisha 10", Row(shown, 0));
	}

	static string Row(HighscoreTable table, int i)
	{
		ScoreLine line = (ScoreLine)table.scores[i];
		return line.user + " " + line.score;
	}

	[Fact]
	public void WeaponsReloadFromTheirReserveAndEmptyOnlyWhenBothAreGone()
	{
		Weapon famas = new AutomaticWeapon("Famas", true, 0.3f, 2, 10, 400, 3, 16, 25, 100, 0, 0, 0);
		Assert.True(famas.CanReload());
		// Reload moves the whole reserve into the clip, leaving 13 in the clip and 0 in reserve.
		famas.Reload();
		Assert.Equal(13, famas.GetClipAmmo());
		Assert.Equal(0, famas.GetAmmo());
		Assert.False(famas.CanReload());
		Assert.False(famas.IsEmpty());
		famas.SetClipAmmo(0);
		Assert.True(famas.IsEmpty());
		famas.AddAmmo(1000);
		// The reserve is capped at 400, however much is added.
		Assert.Equal(400, famas.GetAmmo());

		Weapon pistol = new Weapon("Pistol", true, 0.5f, 2, 0, 0, 0, 7, 50, 100, 0, 0, 0);
		Assert.False(pistol.IsEmpty());
		// With no reserve at all, the pistol still refills to its full 7.
		pistol.Reload();
		Assert.Equal(7, pistol.GetClipAmmo());
		Assert.False(pistol.CanReload());
	}

	[Fact]
	public void ScoreGroupsPayBonusesForChainsAndKeepTheLongestChain()
	{
		ScoreSystem score = new GameObject("System").AddComponent<ScoreSystem>();
		score.AddEvent(ScoreEvent.HEAD, 10);
		score.AddEvent(ScoreEvent.HEAD, 10);
		score.AddEvent(ScoreEvent.BODY, 10);
		score.AddEvent(ScoreEvent.NONE, 10);
		score.ApplyScore();
		ScorePair pair = score.GetScorePair();
		// Two HEAD events and one BODY event score 2 x 100 + 50 = 250, and the bonus equals it.
		Assert.Equal(2 * 100 + 50, pair.score);
		Assert.Equal(250, pair.bonusScore);

		// The frame step makes the EXPLODE event start a new group, so the bonus resets to 0 while
		// the score stays 250.
		Engine.Frame();
		score.AddEvent(ScoreEvent.EXPLODE, 0);
		score.ApplyScore();
		Assert.Equal(250, score.GetScorePair().score);
		Assert.Equal(0, score.GetScorePair().bonusScore);
		Assert.Equal(3, score.ApplyTotalScore(false).maxKillchain);
		score.OnGameEnded();
	}

	[Fact]
	public void DrawerPlacesTheAlignedPointOfTheRectAtTheCursorAndMirrorsFlips()
	{
		Texture2D atlas = new Texture2D(1024, 1024);
		Drawer drawer = new Drawer(atlas);
		drawer.SetCursor(new Vector2(200, 100));
		Rect rect = drawer.Draw(new Rect(0, 0, 100, 50), Drawer.ALIGN_BOTTOMRIGHT);
		// The bottom-right corner sits at the cursor (200,100), which gives x = 200 - 100 and y =
		// 100 - 50.
		Assert.Equal(new Rect(100, 50, 100, 50).ToString(), rect.ToString());
		drawer.Advance(0.5f, 0.5f);
		rect = drawer.Draw(new Rect(0, 0, 10, 10), new Vector2(20, 20), Drawer.ALIGN_CENTER, Drawer.FLIP_X);
		// The cursor ends at (150,75), the middle of the first rect, so the 20x20 centred there
		// starts at (140,65).
		Assert.Equal(new Rect(140, 65, 20, 20).ToString(), rect.ToString());
	}
}
