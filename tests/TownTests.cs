using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The Game level's town jobs. Aims are mouse amounts for the map in host/GameLevel.cs:
// 3.9 degrees a unit (1.95 zoomed); the player starts at (0,0,0) facing north.
public class TownTests
{
	const string AimRifleman = "mouse -2.64 -1.44";  // at wave 1's rifleman, who stops at (0,8.4)
	const string AimDoor = "mouse -23.97 0";        // west, at the town hall door

	public TownTests()
	{
		Play.FreshPrefs();
		Persistent.difficulty = Persistent.DIFF_MEDIUM;
	}

	[Fact]
	public void DoorIsShotBlownAndBrokenThenCiviliansDieAndTheRoundIsLost()
	{
		// six pistol shots (50 each) at the door take the first barricade (300)
		string screen = Play.LastScreen(Play.Run("Game", new[] { "wait 0.6", AimDoor }.Concat(Enumerable.Repeat("press mouse0|wait 0.55", 6).SelectMany(s => s.Split('|'))).Append("screen").ToArray()));
		Assert.Contains("We lost a barricade!", screen);
		// The barricade bar's frame moves 20 along the atlas per barricade lost: 616 with none
		// lost, 636 after one, 716 after all five.
		Assert.Contains("texture hud [636,26 12x96]", screen);
		Assert.DoesNotContain("[616,26 12x96]", screen);
		Assert.True(GameObject.Find("/LevelData/TownHallDoorAnimationFBX").animation.IsPlaying("TownHallDoorBreak"));

		// a new message shows from the frame after: the checks for messages that shots renew take two screens
		string output = Play.Run("Game", "wait 0.6", "wheel 1", AimRifleman, "wait 19.4", "hold mouse0", "wait 2", "release mouse0",
			"wait 28", "screen", "sounds", // wave 2's exploder has been at the door
			"wait 25", "screen", "wait 0.1", "screen", // wave 3's rifleman on path 3 shoots the door
			"mouse -21.33 0.98", "wait 0.3", "hold mouse0", "wait 16", "release mouse0", "wait 0.3", "screen", "wait 0.1", "screen", // the Famas
			"wait 1.5", "wheel 1", "wait 0.5", "wheel 1", "wait 0.5", "press mouse0", "wait 4", "screen", "sounds", // an air raid on the door
			"wait 13", "screen");
		// screens[0] holds the output before the first screen command, so screens[i] is the i-th
		// screen.
		string[] screens = Play.Screens(output);
		Assert.Contains("p_EnemyExplodeInside", screens[1]);
		Assert.Contains("texture hud [636,26 12x96]", screens[1]);
		Assert.Contains("Enemies are damaging the barricades!", screens[2] + screens[3]);
		Assert.Contains("texture hud [716,26 12x96]", screens[4]);
		Assert.Contains("The civilians are under attack!", screens[4] + screens[5]);
		// Two-character counts from " 0" to "24": some civilians are lost, but not yet all 25.
		Assert.Matches("label \"([ 1]\\d|2[0-4])/25\"", screens[4]);
		Assert.Matches("label \"( 0|-\\d+)/25\"", screens[6]); // the air raid's later bombs may count below 0
		Assert.Contains("Lose01", screens[6]);
		Assert.Contains("Your score:", screens[7]);
		// Losing the round moves on to the Score level.
		Assert.Equal("Score", Application.loadedLevelName);
	}

	[Fact]
	public void TentCallsSuppliesThatRefillRepairAndComeBackAfterTheCooldown()
	{
		string output = Play.Run("Game", "wait 0.6", AimDoor, "wait 0.3", "wheel 1", "wait 0.5", "wheel 1", "wait 0.5", "press mouse0", // RPG
			"wait 1.2", "wheel 1", "wait 0.5", "press mouse0", "wait 5", "screen", // radio: three barricades go
			"mouse 23.97 0", "hold s", "hold d", "wait 2.5", "release s", "release d", "wait 8", "screen", // through the tent, wait for the drops
			"hold w", "wait 1.57", "release w", "hold d", "wait 0.5", "release d", // the minigun at (20,-2)
			"hold s", "wait 1.6", "release s", "hold a", "wait 1.1", "release a", // the ammo at (12,-18)
			"hold w", "wait 1", "release w", "hold d", "wait 0.5", "release d", "wait 0.1", "screen", // the repair box at (15,-8)
			"hold w", "wait 0.8", "release w", "hold a", "wait 1.67", "release a", AimDoor, "wait 0.2", "hold mouse0", "wait 3", "release mouse0",
			"mouse 23.97 0", "wait 40", "hold s", "hold d", "wait 2.5", "release s", "release d", "wait 10", "screen", "sounds");
		string[] screens = Play.Screens(output);
		Assert.Contains("texture hud [676,26 12x96]", screens[1]);
		Assert.Contains("texture hud [223,298 34x30]", screens[2]); // radar: repair box
		Assert.Contains("texture hud [214,345 46x26]", screens[2]); // radar: ammo crate
		Assert.Matches("\\[154,275 59x46\\] at \\S+ \\S+ \\(alpha 0.50\\)", screens[2]); // the tent greyed while it cools down
		// The repair box brings one barricade back: 676 with three down, then 656.
		Assert.Contains("texture hud [656,26 12x96]", screens[3]);
		Assert.Contains("texture hud [678,581 259x191]", screens[3]); // the minigun in hand
		Assert.Equal(2, output.Split("p_AirSupportConfirm").Length - 1);
		Assert.Contains("texture hud [716,26 12x96]", screens[4]); // the last barricade is gone: no repair box
		Assert.DoesNotContain("[223,298 34x30]", screens[4]);
		Assert.Contains("texture hud [214,345 46x26]", screens[4]);

		PlayerWeaponSystem weapons = FLSystem.GetInstance().GetPlayer().GetComponent<PlayerWeaponSystem>();
		// The pickups refill the Famas reserve to its 400 cap, the RPG clip to 4 and the radio to
		// 1. The minigun comes with 100 and is in hand.
		Assert.Equal(400, weapons.GetWeapon(Weapons.FAMAS).GetAmmo());
		Assert.Equal(4, weapons.GetWeapon(Weapons.RPG).GetClipAmmo());
		Assert.Equal(1, weapons.GetWeapon(Weapons.RADIO).GetClipAmmo());
		Assert.Equal(100, weapons.GetWeapon(Weapons.MINIGUN).GetAmmo());
		Assert.Equal(Weapons.MINIGUN, weapons.GetCurrentWeaponIndex());
		TentScript tent = FLHUD.GetInstance().GetTentScript();
		// The second drop brings no repair box. Ammo and minigun lie landed 0.5 to 1 up, with
		// their parachutes gone.
		Assert.False(tent.GetPickup(PickupType.Repair));
		foreach (PickupType type in new[] { PickupType.Ammo, PickupType.Minigun })
		{
			Transform pickup = tent.GetPickup(type).transform;
			Assert.InRange(pickup.position.y, 0.5f, 1f);
			Assert.Null(pickup.Find("PickupParachute"));
		}
		// Green off and red on: the tent is cooling down again after the second call.
		Assert.Equal(tent.greenLightDisabled, tent.transform.Find("HQTent/HQTentGreenLight").renderer.material.color);
		Assert.Equal(tent.redLightEnabled, tent.transform.Find("HQTent/HQTentRedLight").renderer.material.color);
	}

	[Fact]
	public void ChickenFootballAndWorldBounds()
	{
		// zoomed, aimed at the football (5,-8), shot, then walking north-east out of the world
		string output = Play.Run("Game", "wait 0.6", "mouse 36.07 -2.67", "press mouse1", "wait 0.5", "press mouse0", "wait 0.5", "sounds",
			"press mouse1", "hold a", "wait 14", "screen");
		Assert.Contains("p_BouncingBall", output);
		// The football starts √89 ≈ 9.43 from the origin, so past 10.5 it has been kicked.
		Assert.True(GameObject.Find("Football").transform.position.magnitude > 10.5f);
		ThirdPersonController player = FLSystem.GetInstance().GetPlayerController();
		// Past x 95 the player has left the world, and that brings the RPG explosion and the end
		// sequence.
		Assert.True(player.transform.position.x > 95);
		Assert.True(GameObject.Find("ExplodeRPG(Clone)"));
		Assert.True(FLSystem.endSequenceMode);
		Assert.Contains("texture end [0,0 1024x297]", Play.LastScreen(output)); // the player-dead part

		// the chicken at (15,-25), then the round runs out: won, with its bonus
		string screen = Play.LastScreen(Play.Run("Game", "wait 0.6", "mouse 37.61 -0.949", "press mouse1", "wait 0.5", "press mouse0", "wait 317", "screen"));
		Assert.Contains("label \"CHICKEN BONUS\"", screen);
		Assert.Contains("label \"1 x 50\"", screen);
	}

	[Fact]
	public void MusicFollowsTheFightAndCrossfades()
	{
		PlayerPrefs.SetFloat("musicVolume", 0.3f); // with SFX 0.5: the faders play at 0.6
		string output = Play.Run("Game", "wait 0.6", "wheel 1", AimRifleman, "wait 19.4", "hold mouse0", "wait 2", "release mouse0",
			"wait 50", "hold mouse0", "wait 2", "release mouse0", "sounds", // wave 3 came, its rifleman shot again
			"hold d", "wait 6.57"); // far from the door shooter: 0.2 s into the crossfade back to Danger
		string sounds = output.Substring(output.IndexOf("sounds: "));
		Assert.True(sounds.IndexOf("Danger01") < sounds.IndexOf("Messy01") && sounds.IndexOf("Messy01") < sounds.IndexOf("Attack01"));
		// Sorted by clip name, Attack01 comes before Danger. Mid-crossfade, both volumes lie
		// between 0.1 and 0.5 while summing to the 0.6 level.
		AudioSource[] faders = MusicScript.GetInstance().GetComponents(typeof(AudioSource)).Cast<AudioSource>().OrderBy(a => a.clip.name).ToArray();
		Assert.Equal("Attack01", faders[0].clip.name);
		Assert.StartsWith("Danger", faders[1].clip.name);
		Assert.InRange(faders[0].volume, 0.1f, 0.5f);
		Assert.InRange(faders[1].volume, 0.1f, 0.5f);
		Assert.Equal(0.6f, faders[0].volume + faders[1].volume, 3);

		// Walking out of the world loses the round, and 303 s runs the clock out to a win; each
		// ends on its own music.
		Assert.Contains("Lose01", Play.Run("Game", "hold d", "wait 12", "sounds"));
		Assert.Contains("Win01", Play.Run("Game", "wait 303", "sounds"));
	}

	[Fact]
	public void EscapeMenuStopsTimeResumesHelpsOptionsAndExits()
	{
		string output = Play.Run("Game", "wait 1", "press escape", "wait 0.2", "screen", "wait 2", "screen",
			"click HELP", "wait 0.1", "screen", "click Next", "wait 0.1", "screen", "click Next", "wait 0.1", "screen",
			"click OPTIONS", "wait 0.1", "screen", "click Back", "wait 0.1", "screen", "click RESUME GAME", "wait 1.5", "screen",
			"press escape", "wait 0.2", "click EXIT GAME", "wait 0.2", "screen");
		string[] screens = Play.Screens(output);
		// Screens 1 and 2, two seconds apart, both show 04:58: the menu holds the clock, including
		// across the help and options pages.
		foreach (int i in new[] { 1, 2, 5, 7 })
		{
			Assert.Contains("button \"RESUME GAME\"", screens[i]);
			Assert.Contains("button \"EXIT GAME\"", screens[i]);
			Assert.Contains("label \"04:58\"", screens[i]);
		}
		Assert.Contains("window \"CONTROLS\"", screens[3]);
		Assert.Contains("window \"GAMEPLAY\"", screens[4]);
		Assert.Contains("window \"OPTIONS\"", screens[6]);
		// From fresh prefs the second slider shows 0.50.
		Assert.Contains("slider 2 = 0.50", screens[6]);
		Assert.DoesNotContain("RESUME GAME", screens[8]);
		// 1.5 s after resuming, the clock has moved on one second.
		Assert.Contains("label \"04:57\"", screens[8]);
		Assert.Contains("button \"START GAME\"", screens[9]);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void BootcampStepsThroughItsLessonsToTheDifficultyMenu()
	{
		Persistent.difficulty = Persistent.DIFF_BOOTCAMP;
		string[] steps = { // each action step's screen comes 3 s after the action, each WAIT message lasts about 6.1 s
			"wait 3", "Welcome to the Boot Camp", "wait 6.1", "W, A, S, and D", "wait 3", "W, A, S, and D",
			"press w|wait 0.1|press s|wait 3", "mouse to look around", "wait 2", "mouse to look around",
			"mouse 11 0|wait 0.1|mouse -11 0|wait 3", "The town looks peaceful", "wait 6.15", "you can also jump",
			"press space|wait 3", "primary tools", "wait 6.15", "Left Mouse Button", "press mouse0|wait 3", "look over the shoulder",
			"press mouse1|wait 3", "fire much more accurately", "wait 6.15", "switch back", "wait 6.15", "fire less accurately",
			"wait 6.15", "\"R\" key", "press r|wait 3", "radar on the top-right", "wait 6.15", "take cover", "wait 6.15", "red dot on your radar",
			"mouse -4.212 -0.436|wait 20|press mouse0|wait 0.6|press mouse0|wait 2", "Headshots and explosions", // zoomed at his head
			"mouse 4.212 0.436|wait 0.1|press mouse1|hold w|wait 1.5|release w|wait 7", "tent icon on your radar", // 39 from the tent
			"hold s|hold d|wait 2.5", "Walk through the tent", "wait 0.7|release s|release d|wait 3", "Supplies will now be dropped",
			"hold w|wait 6.9|release w|hold a|wait 3.68|release a|wait 1.5", "Another enemy is approaching", // the camera on path 2
			"wait 6.15", "Shoot his explosives", // zoomed along path 2 at the dynamite height of the exploder coming down it
			"mouse 1.827 -0.641|wait 0.1|press mouse1|press r|wait 8.4|" + string.Join("|", Enumerable.Repeat("press mouse0|wait 0.55", 8)) + "|wait 1", "Mouse Wheel",
			"wait 3", "Mouse Wheel", "wheel 1|wait 3", "These will help you in battle", "wait 6.15", "ready for the real deal",
			"wait 6.15", "button \"VETERAN\"" };
		// Even entries are actions, split on '|' with a screen after each. Odd entries are the
		// texts those screens must hold, so screen i checks step 2i-1.
		string[] commands = steps.Where((s, i) => i % 2 == 0).SelectMany(s => s.Split('|').Append("screen")).ToArray();
		string[] screens = Play.Screens(Play.Run("Game", commands));
		for (int i = 1; i < screens.Length; i++)
			Assert.True(screens[i].Contains(steps[2 * i - 1]), i + ": " + steps[2 * i - 1] + "\n" + screens[i]);
		// Boot camp never announces a wave.
		Assert.DoesNotContain(screens, screen => screen.Contains("Next wave in"));
		Assert.Contains("button \"BOOTCAMP\"", screens[screens.Length - 1]);
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void SystemSwitchesAndTheDebugText()
	{
		// A Game level with every debug switch on, plus a GUIText named DebugText and a bone
		// watcher on the left shoulder.
		Engine.RegisterLevel("GameWithSwitches", () =>
		{
			Levels.BuildGame();
			FLSystem system = GameObject.Find("/System").GetComponent<FLSystem>();
			system.hyperSpeedMode = system.overrideAttackMode = system.skipToWaveMode = system.debugEnemyHPMode = true;
			system.muchAmmoMode = system.playerInvincibleMode = system.debugSomething = true;
			system.skipToWaveModeNumber = 4;
			new GameObject("DebugText", typeof(GUIText));
			GameObject.Find("/PlayerPrefab/PlayerCharacterFBX/PlayerArmature/master/spinebase/spine.top/Shoulder_L").AddComponent<ShowBoneXTransform>();
		});
		string output = Play.Run("GameWithSwitches", "wait 20", "screen", "sounds");
		// Exactly one guitext line is allowed. The dump shows its newlines as \n, so the text ends
		// with the shoulder bone's reading.
		string debugText = Play.LastScreen(output).Split('\n').Single(line => line.StartsWith("guitext "));
		Assert.Contains("state: 0 doorHP: 300 townhallCivHP: 75", debugText);
		foreach (string enemy in new[] { "AK47: 100/100", "RPG: 120/120", "Exploder: 80/80" }) Assert.Contains(enemy, debugText);
		// Three enemies, each listed with one ATTACKW and one 30 nextShot entry.
		Assert.Equal(3, debugText.Split("|ATTACKW: ").Length - 1);
		Assert.Equal(3, debugText.Split("|30 nextShot").Length - 1);
		Assert.EndsWith("\\n\\nspinebase: 0.25\"", debugText);
		Assert.Contains("log: out of bound: spinebase -> 0.25", output);
		// Skipping to wave 4 sets the wave index there. Much-ammo gives the Famas 1000, past the
		// usual 400 cap, and the invincible player never plays PScream.
		Assert.Equal(4, WaveSpawner.GetInstance().GetWaveIndex());
		Assert.Contains("p_RPGBlast", output);
		Assert.DoesNotContain("PScream", output);
		PlayerWeaponSystem weapons = FLSystem.GetInstance().GetPlayer().GetComponent<PlayerWeaponSystem>();
		Assert.Equal(1000, weapons.GetWeapon(Weapons.FAMAS).GetAmmo());
		Assert.True(weapons.GetWeapon(Weapons.MINIGUN).IsCollected());
	}
}
