/*
 * Keeps every audio clip loaded from Resources in a static table keyed by clip name, and plays
 * clips either at a world position or through one shared player AudioSource. InitSounds must run
 * for the needed mode before lookups succeed, and each mode's folder is loaded at most once,
 * tracked in a bitmask. The Player methods all act on the source passed to SetPlayerAudio, so that
 * call must come first. A missing clip is reported to the log and the call does nothing, or
 * returns 0 for a length.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Sounds : MonoBehaviour {
	/// <summary>
	/// Shared by all Player methods, which dereference it without a check.
	/// </summary>
	private static AudioSource playerAudio;

	public static void SetPlayerAudio (AudioSource playerAudio) {
		Sounds.playerAudio = playerAudio;
	}

	public static float VOLUME_BEEP_LOW = 1.0f;
	public static float VOLUME_BEEP_HIGH = 1.0f;
	public static float VOLUME_PLAYER_FOOTSTEP = 0.4f;
	public static float VOLUME_PLAYER_HIT_SCREAM = 1.0f;
	public static float VOLUME_PLAYER_HIT_BLOOD = 1.0f;
	public static float VOLUME_PLAYER_TURN_FEET = 0.4f;
	public static float VOLUME_PLAYER_JUMP = 1.0f;
	public static float VOLUME_PLAYER_LAND = 1.0f;
	/// <summary>
	/// These volumes are read by index; the weapon arrays hold five entries and the enemy arrays
	/// three.
	/// </summary>
	public static float[] VOLUME_BLAST_WEAPON = new float[] {1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
	public static float[] VOLUME_RELOAD_WEAPON = new float[] {1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
	public static float[] VOLUME_EMPTY_WEAPON = new float[] {1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
	public static float[] VOLUME_EQUIP_WEAPON = new float[] {1.0f, 1.0f, 1.0f, 1.0f, 1.0f};
	public static float VOLUME_MINIGUN_START = 1.0f;
	public static float VOLUME_MINIGUN_STOP = 1.0f;
	public static float VOLUME_PICKUP_MINIGUN = 1.0f;
	public static float VOLUME_PICKUP_AMMOCRATE = 1.0f;
	public static float VOLUME_PICKUP_TOOLBOX = 1.0f;
	public static float VOLUME_WALLIMPACT = 1.0f;
	public static float VOLUME_GROUNDIMPACT = 1.0f;
	public static float VOLUME_BALLBOUNCE = 1.0f;
	public static float VOLUME_AIRSUPPORTCONFIRM = 1.0f;
	public static float VOLUME_ENEMY_HIT_SCREAM = 1.0f;
	public static float VOLUME_ENEMY_HIT_BLOOD = 1.0f;
	public static float VOLUME_ENEMY_DIE_SCREAM = 1.0f;
	public static float VOLUME_ENEMY_FOOTSTEP = 0.5f;
	public static float VOLUME_ENEMY_EXPLODE_INSIDE = 1.0f;
	public static float VOLUME_ENEMY_HEADSHOT = 1.0f;
	public static float[] VOLUME_ENEMY_BLAST = new float[] {1.0f, 1.0f, 1.0f};
	public static float[] VOLUME_ENEMY_RELOAD = new float[] {1.0f, 1.0f, 1.0f};
	public static float VOLUME_MENU_SELECT = 1.0f;
	public static float VOLUME_MENU_STARTGAME = 1.0f;
	public static float VOLUME_MENU_MOUSEOVER = 1.0f;
	public static float VOLUME_INTRO = 1.0f;
	public static float VOLUME_SCORECOUNTER = 1.0f;
	public static float VOLUME_SCORETIME = 1.0f;
	public static float VOLUME_SCORECIVILIANS = 1.0f;
	public static float VOLUME_SCOREKILLCHAIN = 1.0f;
	public static float VOLUME_SCORECHICKEN = 1.0f;
	public static float VOLUME_SCOREFINAL = 1.0f;

	static Hashtable soundTable = new Hashtable();

	public static int SOUNDS_MENU = 1;
	public static int SOUNDS_GAME = 2;

	/// <summary>
	/// Bitmask of the modes already loaded, so loading menu then game gives 1 then 3.
	/// </summary>
	static int soundinit = 0;

	/// <summary>
	/// A mode equal to SOUNDS_MENU loads the Menu folder and any other mode loads the Sound folder.
	/// Hashtable.Add throws if a clip name is already in the table, so the two folders need
	/// distinct clip names.
	/// </summary>
	public static void InitSounds (int mode) {
		if ((soundinit & mode) == 0) {
			string path;
			if (mode == SOUNDS_MENU) path = "Menu";
			else path = "Sound";

			object[] sounds = Resources.LoadAll(path, typeof(AudioClip));

			foreach (AudioClip sound in sounds) {
				soundTable.Add(sound.name, sound);
			}

			soundinit |= mode;
		}
	}

	static AudioClip GetClip (string soundname) {
		AudioClip clip = (AudioClip)soundTable[soundname];
		if (!clip) print("Couldn't find clip: "+soundname);
		return clip;
	}

	public static void PlayClipAtPoint (Vector3 position, string soundname, float volume) {
		AudioClip clip = GetClip(soundname);
		if (clip) {
			try {
				AudioSource.PlayClipAtPoint(clip, position, volume);
			} catch (Exception) {
			}
		} else Debug.Log("clip: "+soundname+" not found!");
	}

	public static float GetClipLength (string soundname) {
		AudioClip clip = GetClip(soundname);
		return clip ? clip.length : 0;
	}

	// next 3 /should/ only be called for the player

	public static void PlayerPlayOneShot (string soundname, float volume) {
		AudioClip clip = GetClip(soundname);
		if (clip) {
			playerAudio.PlayOneShot(clip, volume);
		} else Debug.Log("clip: "+soundname+" not found!");
	}

	public static void PlayerPlay (string soundname, float volume) {
		AudioClip clip = GetClip(soundname);
		if (clip) {
			playerAudio.clip = clip;
			playerAudio.loop = false;
			playerAudio.volume = volume;
			playerAudio.Play();
		} else Debug.Log("clip: "+soundname+" not found!");
	}

	// offset is 0 - 1
	public static void PlayerSetPlayOffset (float offset) {
		// Seeks to that fraction of the clip, backed off by 10 ms and clamped at zero: offset 0.5
		// on a 2 s clip gives 0.99 s, and offset 0 gives 0.
		if (playerAudio.clip) playerAudio.time = Mathf.Max(offset*playerAudio.clip.length-0.01f,0);
	}

	public static void PlayerPlayLooped (string soundname, float volume) {
		AudioClip clip = GetClip(soundname);
		// Restarts only when the clip differs, looping is off or playback has stopped, so calling
		// this every frame keeps one loop running without restarting it.
		if (clip && (playerAudio.clip!=clip || !playerAudio.loop || !playerAudio.isPlaying)) {
			playerAudio.clip = clip;
			playerAudio.loop = true;
			playerAudio.volume = volume;
			playerAudio.Play();
		}
	}

	public static bool PlayerIsPlaying () {
		return playerAudio.isPlaying;
	}

	public static void PlayerStopIfLooped () {
		// A non-looped clip started by PlayerPlay is left to finish.
		if (playerAudio.isPlaying && playerAudio.loop) playerAudio.Stop();
	}
}
