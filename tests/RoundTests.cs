using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// the Game level's round: start, moving, weapons, waves, kills and score, the end (the player starts at the origin
// facing north; mouse X turns 0.65 * 6 degrees a unit, 0.65 * 3 zoomed)
public class RoundTests
{
	/// <summary>
	/// Statics carry over between tests, so each starts from medium difficulty and the main menu.
	/// </summary>
	public RoundTests()
	{
		Play.FreshPrefs();
		Persistent.ingameMenu = Persistent.MENUSTART_MAINMENU;
		Persistent.difficulty = Persistent.DIFF_MEDIUM;
	}

	// Program.Run builds and wakes the level before it reads the first command, so /System's FLSystem set there is set
	// before any Start reads it, as the Inspector's values are; a "#" line (skipped by the host) calls `at` between frames
	class Script : StringReader
	{
		Action<FLSystem> set;
		Action<string> at;
		/// <summary>
		/// ';' separates commands, so a whole script fits in one string.
		/// </summary>
		public Script(string commands, Action<FLSystem> set, Action<string> at) : base(commands.Replace(';', '\n')) { this.set = set; this.at = at; }
		public override string ReadLine()
		{
			if (set != null) set(GameObject.Find("/System").GetComponent<FLSystem>());
			// Cleared so the settings are applied only on the first read.
			set = null;
			string line = base.ReadLine();
			// The callback runs before the host skips the line, so it sees the state left by the
			// preceding wait.
			if (line != null && line.StartsWith("#")) at(line);
			return line;
		}
	}

	static string Run(string commands, Action<FLSystem> set = null, Action<string> at = null)
	{
		return Play.Run("Game", new Script(commands, set, at));
	}

	// wave 5: AK47 on path 1 at the player, exploder on path 2, RPG on path 4, AK47 on path 5
	static void Wave5(FLSystem system)
	{
		system.skipToWaveMode = true;
		system.skipToWaveModeNumber = 5;
	}

	[Fact]
	public void MenuStartsTheGameAtTheChosenDifficulty()
	{
		// -1 marks it unset, so the assert below proves the hard difficulty wrote 40.
		FLSystem.playerDamagePistol = -1;
		string output = Play.Run("Menu", "wait 0.1", "click START GAME", "wait 0.1", "click HARD", "wait 0.1", "press mouse0", "wait 0.1",
			"press mouse0", "wait 0.1", "screen", "press mouse0", "wait 0.5", "screen");
		Assert.Contains("texture story3", Play.Screens(output)[1]);
		Assert.Contains("label \"04:59\"", Play.LastScreen(output));
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(40, FLSystem.playerDamagePistol); // DifficultyHard's

		output = Play.Run("Menu", "wait 0.1", "click START GAME", "wait 0.1", "click BOOTCAMP", "wait 0.2");
		Assert.DoesNotContain("texture story", output);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.True(GameObject.Find("Bootcamp(Clone)"));
	}

	[Fact]
	public void RoundStartsWithTheHudAndTheClockCountsDown()
	{
		// hurt by an own rocket at the feet (medium: 25 at most, hard: 50)
		Persistent.difficulty = Persistent.DIFF_HARD;
		string output = Run("wait 0.5;screen;sounds;wheel 1;wait 0.5;wheel 1;wait 0.5;mouse 0 -10;press mouse0;wait 0.4;screen;wait 270;screen;sounds");
		string[] screens = Play.Screens(output);
		Assert.True(Screen.lockCursor);
		Assert.Contains("sounds: Danger01", output);
		Assert.DoesNotContain("Can't destroy", output); // the weapons' attach nodes go with their game objects
		foreach (string piece in new[] { "label \"04:59\"", "label \"25/25\"", "texture hud [616,26 12x96]", "label \"0\"", "texture hud [377,273 12x34]",
			"texture hud [367,317 34x12]", "texture hud [8,8 248x248]", "texture hud [273,262 69x56]", "texture hud [154,275 59x46]",
			"texture hud [809,25 175x188]", "texture hud [912,53 1x1]", "texture damage at (0,0 1280x1024) (alpha 0.00)" })
			Assert.Contains(piece, screens[1]);
		Assert.Matches("texture damage at \\(0,0 1280x1024\\) \\(alpha 0.0[1-9]\\)", screens[2]);
		// 0.5+0.5+0.5+0.4+270 = 271.9 seconds gone, leaving 28.1 of 300, shown as 00:28.
		Assert.Contains("label \"00:28\"", screens[3]);
		Assert.Contains("texture hud [24,302 18x18]", screens[3]);
		Assert.Equal(3, Regex.Matches(output, "beep-Low").Count);
	}

	[Fact]
	public void PlayerMovesLooksJumpsAndZooms()
	{
		string output = Run("wait 0.6;hold w;wait 1;release w;hold d;wait 1;release d;hold a;wait 0.5;release a;press space;wait 1;sounds;" +
			"mouse 10 2;wait 0.1;press mouse1;hold w;wait 0.2;press space;wait 0.2");
		ThirdPersonController player = FLSystem.GetInstance().GetPlayerController();
		Transform camera = player.GetCamera().transform;
		Assert.Contains("Jump, Land", output);
		Assert.InRange(player.transform.position.x, 5, 8);
		Assert.InRange(player.transform.position.z, 10, 13);
		Assert.True(player.transform.position.y > 0.5f);
		// Mouse 10 at 0.65 * 6 = 3.9 degrees a unit turns the player to 39 degrees.
		Assert.Equal(39, player.transform.rotation.eulerAngles.y, 2);
		Assert.True(camera.forward.y > 0.1f);
		// mouse1 zooms, so the camera sits at the zoom position and the run speed is the zoomed
		// one.
		Assert.Equal(player.cameraZoomPosition, camera.localPosition);
		Assert.Equal(player.zoomedRunSpeed, player.GetSpeed());

		// The inverted option is saved to this test's prefs file. The next run then looks down on
		// the same upward mouse move that raised the camera above.
		Play.Run("Menu", "wait 0.1", "click OPTIONS", "wait 0.1", "click Invert Vertical Mouse Movement", "wait 0.1", "click Back", "wait 0.1");
		Run("wait 0.6;mouse 0 2;wait 0.1");
		Assert.True(FLSystem.GetInstance().GetPlayerController().GetCamera().transform.forward.y < -0.1f);
	}

	[Fact]
	public void WeaponsFireReloadRunEmptySwitchAndSpread()
	{
		// pistol at the north house's wall, Famas burst, a rocket at path 1's rifleman waiting at (0,32), to the tent
		// for the minigun, then the radio at the ground ahead
		Dictionary<string, float> seen = new Dictionary<string, float>();
		string output = Run("wait 0.6;press mouse0;wait 0.1;#wall;screen;wait 0.6;press r;wait 1.6;screen;sounds;" +
			"wheel 1;wait 0.5;hold mouse0;wait 1;release mouse0;#burst;screen;sounds;wait 2.5;#settled;" +
			"wheel 1;wait 0.5;mouse -0.6889 -0.7534;wait 6;press mouse0;wait 1.2;#rocket;sounds;mouse 0.6889 0;" +
			"hold d;wait 2;release d;hold s;wait 0.8;release s;wait 6.5;hold w;wait 0.6;release w;wait 0.5;hold mouse0;wait 1;release mouse0;wait 0.7;screen;sounds;" +
			"wheel -1;wait 0.5;press mouse0;wait 1.1;press mouse0;wait 2.5;screen;sounds", null, line => seen[line] =
				line == "#wall" ? GameObject.Find("/System/BulletWallImpact").particleEmitter.particleCount
				: line == "#rocket" ? GameObject.Find("EnemyOfficer(Clone)").GetComponent<EnemyScript>().GetHP()
				: FLSystem.GetInstance().GetPlayerController().GetErrorAccum());
		string[] screens = Play.Screens(output);
		string[] sounds = output.Split("sounds: ");
		Assert.True(seen["#wall"] > 0);
		Assert.Contains("texture hud [809,25 175x188]", screens[1]);
		Assert.Contains("texture hud [912,53 1x1] at (1119,846 21x9)", screens[1]);
		Assert.Contains("(1119,846 21x0)", screens[2]);
		Assert.Contains("PistolBlast, p_BulletWallImpactA, PistolReload", sounds[1]);
		Assert.Contains("texture hud [690,216 251x167]", screens[3]);
		Assert.True(Regex.Matches(sounds[2], "FamasBlast0").Count >= 8);
		Assert.True(seen["#burst"] > 0.01f);
		// Spread has settled back to 0 within 2.5 seconds of the burst.
		Assert.Equal(0, seen["#settled"]);
		Assert.Contains("RPGBlast", sounds[3]);
		// HP below zero means the rocket killed the officer.
		Assert.True(seen["#rocket"] < 0);
		Assert.Contains("PickupMinigun, MinigunStart, MinigunShoot", sounds[4]);
		Assert.Contains("MinigunStop", sounds[4]);
		Assert.Contains("texture hud [678,581 259x191]", screens[4]);
		Assert.Matches("label \"24\\d\"", screens[4]);
		Assert.Contains("RadioBlast, RadioEmpty, RPGEquip", sounds[5]);
		Assert.Contains("texture hud [672,382 265x198]", screens[5]);
		Assert.True(GameObject.Find("AirraidExplosion(Clone)"));

		// a rifleman's hit while the pistol reloads: the reload goes on, the lower hit animation is not played over it
		bool reloading = false, hitPlayed = true;
		output = Run("wait 20.9;press mouse0;wait 0.6;press r;wait 0.4;#;sounds", null, line =>
		{
			Animation animation = GameObject.Find("/PlayerPrefab/PlayerCharacterFBX").animation;
			reloading = animation.IsPlaying("Pistol_Reload");
			hitPlayed = new[] { "HitLeft", "HitRight", "HitBackLeft", "HitBackRight", "HitBackHead" }.Any(animation.IsPlaying);
		});
		Assert.Contains("PistolReload, PScreamHit", output);
		Assert.True(reloading);
		Assert.False(hitPlayed);

		// much ammo: the radio twice; the bombers share their fly-by clip, which holds one bomber's events (three bombs, vanish)
		int bomberEvents = 0;
		Run("wait 0.6;wheel 1;wait 0.5;wheel 1;wait 0.5;wheel 1;wait 0.5;press mouse0;wait 8;press mouse0;wait 2.5;press mouse0;wait 3.7;#",
			system => system.muchAmmoMode = true, line => bomberEvents = GameObject.Find("Bomber").animation.clip.events.Length);
		// Three bombs plus vanish: the shared clip does not collect each bomber's events again.
		Assert.Equal(4, bomberEvents);
	}

	[Fact]
	public void WavesComeAlongTheirPathsAndShoot()
	{
		// Wave 5 arrives around the 27-second wait, and the sixteen half-second screens then cover
		// 8 seconds of it.
		string output = Run("wait 0.6;screen;wait 1;screen;wait 27;" + string.Concat(Enumerable.Repeat("wait 0.5;screen;", 16)) + "sounds", Wave5);
		string[] screens = Play.Screens(output);
		Assert.Contains("label \"Next wave in 18 seconds\"", screens[1]);
		Assert.Contains("label \"Next wave in 17 seconds\"", screens[2]);
		// One radar mark for each of wave 5's four enemies.
		Assert.Equal(4, Regex.Matches(screens[3], "texture hud \\[24,302 18x18\\]").Count);
		Assert.Contains("texture hud [472,550 167x58]", output.Substring(output.IndexOf("wait 27")));
		Assert.Contains("PScreamHit", output);
		Assert.Contains("p_RPGBlast", output);
		Vector3 rpg = GameObject.Find("EnemyCommando(Clone)").transform.position;
		Vector3 end = WaveSpawner.GetWavePath(4).Find("Node3").position;
		// Only x and z are compared: the RPG man must stand within 0.5 of path 4's last node.
		Assert.True(new Vector2(rpg.x - end.x, rpg.z - end.z).magnitude < 0.5f);
	}

	[Fact]
	public void KillsFillTheScoreGroupChainAndKillchain()
	{
		// zoomed (no spread): a rocket at the exploder waiting at (-10,15), head of path 1's rifleman at (0,8.4),
		// three pistol shots at the RPG man's body at (-22,27.9), head of path 5's rifleman waiting at (45,20)
		Mesh mesh = null, headless = null;
		bool headExploded = false;
		// Zoomed, mouse -19.2342 turns 19.2342 * 1.95 ≈ 37.5 degrees.
		string output = Run("wait 0.6;press mouse1;wheel 1;wait 0.5;wheel 1;wait 0.5;mouse -19.2342 -3.4;wait 27.6;press mouse0;wait 1.2;" +
			"wheel -1;wait 0.5;wheel -1;wait 0.5;mouse 15.0223 2.9642;press mouse0;wait 0.6;mouse -16.3995 -0.4303;press mouse0;wait 0.6;" +
			"press mouse0;wait 0.6;press mouse0;wait 3.8;mouse 53.7608 0.7797;press mouse0;wait 0.4;#;screen;wait 5;screen;wait 4.5;screen;wait 262", Wave5,
			line =>
			{
				EnemyScript officer = GameObject.Find("EnemyOfficer(Clone)").GetComponent<EnemyScript>();
				mesh = ((SkinnedMeshRenderer)officer.GetComponentInChildren(typeof(SkinnedMeshRenderer))).sharedMesh;
				headless = officer.headlessMesh;
				headExploded = GameObject.Find("HeadExplode(Clone)");
			});
		string[] screens = Play.Screens(output);
		Assert.Same(headless, mesh);
		Assert.True(headExploded);
		// body, head, explode: each count beside its icon
		Assert.Matches(new Regex("\\[203,935 123x79\\].*\nlabel \" 1x\"\n.*\\[315,935 123x79\\].*\nlabel \" 2x\"\n.*\\[433,935 123x79\\].*\nlabel \" 1x\"\n"), screens[1]);
		Assert.Contains("label \"500d + 250B\"", screens[2]);
		// 500 + 250 = 750.
		Assert.Contains("label \"750\"", screens[3]);
		Assert.Equal("Score", Application.loadedLevelName);
		// The killchain reaches the Score level through FLScore's handed-over total.
		Assert.Equal(4, GameObject.Find("Score").GetComponent<FLScore>().totalScore.maxKillchain);
	}

	[Fact]
	public void RoundEndsOnTimeOrDeathWithTheScoreLevel()
	{
		Transform camera = null;
		float timeScale = 0;
		// 300.2 seconds is just past the five-minute clock, so the round ends on time.
		string output = Run("wait 300.2;sounds;wait 3;#;wait 12;screen", null, line => camera = Camera.main.transform.parent);
		Assert.Matches("sounds: .*Win01\n> wait 3\n", output);
		Assert.Equal("WinSequence(Clone)", camera.name);
		string screen = Play.LastScreen(output);
		// Round 0 + time 0 x 50 + 25 civilians x 50 gives the 1250 total.
		foreach (string label in new[] { "ROUND SCORE", "TIME BONUS", "0 x 50", "CIVILIAN BONUS", "25 x 50", "KILLCHAIN BONUS", "CHICKEN BONUS", "TOTAL SCORE", "1250" })
			Assert.Contains("label \"" + label + "\"", screen);

		// south into the world bounds
		output = Run("wait 0.6;hold s;wait 11;#;sounds;screen;wait 11;screen", null, line => timeScale = Time.timeScale);
		// Death slows time to 0.1.
		Assert.Equal(0.1f, timeScale);
		Assert.Matches("sounds: .*Lose01\n", output);
		Assert.Contains("texture end", Play.Screens(output)[1]);
		screen = Play.LastScreen(output);
		Assert.Contains("label \"Elisha\"", screen);
		// A lost round goes straight to the table without adding, so the seeded list shows with
		// the score below it.
		Assert.Contains("label \"Your score: 0\"", screen);
	}
}
