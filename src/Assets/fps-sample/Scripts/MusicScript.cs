/*
 * Plays the game's adaptive music. It is a singleton that survives scene loads and owns exactly
 * two MusicFaders, one per AudioSource on its object, which it cross-fades between. Each frame,
 * when a wave and a player exist, it counts living enemies near the player and moves among DANGER,
 * MESSY and ATTACK. SetMode fades out the active fader and fades in the other, starting the new
 * track at the old track's time wrapped to targetBPS so the phase carries across. Clips are loaded
 * from Resources/Music by name prefix plus a two-digit number and cached per mode in
 * musicModeClips.
 */
using UnityEngine;

public enum MusicMode { ATTACK, DANGER, MESSY, WIN, LOSE, TITLE, NONE };

[System.Serializable]
public class MusicScript : MonoBehaviour
{
	private MusicMode musicMode = MusicMode.NONE;

	/// <summary>
	/// Entries are indexed by the MusicMode value, so their order must match the enum. Each entry
	/// holds a clip-name prefix and a 1-based play sequence that MusicFader follows.
	/// </summary>
	public static object[][] musicDefs = new object[][] {
		new object[] {"Attack",	new int[] {1,2,3,4,5,6,7,8,-1}},
		new object[] {"Danger",	new int[] {1,2,3,4,5,6,7,8,-1}},
		new object[] {"Messy",	new int[] {1,2,3,4,5,6,7,8,-1}},
		new object[] {
			"Win",	new int[] {1,2,-2}
		},
		new object[] {
			"Lose",	new int[] {1,2,-2}
		},
		new object[] {
			"Title",	new int[] {1,-1}
		},
		new object[] {
			"None",		new object[0]
		}
	};
	/// <summary>
	/// One slot per mode, holding an AudioClip array once InitMode has run for that mode, and null
	/// before then.
	/// </summary>
	public static UnityScript.Lang.Array musicModeClips = new UnityScript.Lang.Array(musicDefs.Length);

	/// <summary>
	/// Evaluates to about 9.17 seconds; SetMode uses it as the period for wrapping the playback
	/// time.
	/// </summary>
	public static float targetBPS = 5 * 110 / 60f;

	public float targetVolume = 1.0f;

	private static AudioClip GetMusicClip(string name) {
		AudioClip clip = (AudioClip)Resources.Load("Music/" + name, typeof(AudioClip));
		return clip;
	}

	private static MusicScript instance;

	public static MusicScript GetInstance() {
		return instance;
	}

	public void Awake() {
		instance = this;
		DontDestroyOnLoad(this);
		Component[] audioPlayers = GetComponents(typeof(AudioSource));
		musicFaders = new MusicFader[audioPlayers.Length];
		int i = 0;
		foreach(AudioSource audioPlayer in audioPlayers) {
			musicFaders[i++] = new MusicFader(audioPlayer);
		}

		// SetMode toggles between index 0 and 1, so exactly two faders are required.
		if(musicFaders.Length != 2) throw new System.Exception("There should be 2 music faders");

		// The Persistent instance must already exist when this Awake runs.
		SetVolume(Persistent.GetInstance().settings.musicVolume);
	}

	private MusicFader[] musicFaders;
	private int currentFader = 0;

	public void Start () {
	}

	public void InitMode(MusicMode musicMode) {
		object[] modeDef = musicDefs[(int)musicMode];
		UnityScript.Lang.Array clips = new UnityScript.Lang.Array();
		string prefix = (string)modeDef[0];
		int i = 1;
		while(true) {
			// With the prefix "Attack", the names tried are "Attack01", "Attack02" and so on; the
			// first missing number ends the list, so any clip after a gap is never loaded.
			string name = string.Format("{0}{1:00}", prefix, i);
			AudioClip clip = GetMusicClip(name);
			if(!clip) {
				break;
			}
			i++;
			clips.Push(clip);
		}
		if(clips.length == 0 && prefix != "None") Debug.Log("mode: "+prefix+" is empty!");
		musicModeClips[(int)musicMode] = clips.ToBuiltin(typeof(AudioClip));

	}

	public static int GetClipCount(MusicMode mode) {
		AudioClip[] clips = (AudioClip[])musicModeClips[(int)mode];
		return clips.Length;
	}

	public static AudioClip GetClip(MusicMode mode, int clipIndex) {
		AudioClip[] clips = (AudioClip[])musicModeClips[(int)mode];
		// PlayNext relies on this null to know that InitMode is still needed.
		if(clips == null) {
			return null;
		}
		return clips[clipIndex];
	}

	private static Wave GetWave() {
		Wave wave = null;
		WaveSpawner waveSpawner = WaveSpawner.GetInstance();
		if(waveSpawner)
			wave = waveSpawner.GetWave();
		return wave;
	}

	public void Update () {
		Wave wave = GetWave();
		if(wave != null) {
			GameObject player = FLSystem.GetInstance().GetPlayer();
			if(player) {
				Transform playerNode = player.transform;

				int attackCount = 0;
				int messyCount = 0;

				int attackDistance = 80;
				int messyDistance = 30;

				int dangerCount = 2;
				int messyCountMax = 2;

				foreach(GameObject enemyObj in wave.GetEnemies()) {
					if(!enemyObj) continue;

					EnemyScript enemy = enemyObj.GetComponent<EnemyScript>();
					if(!enemy.IsAlive()) continue;

					float distance = Utils.GetHorizontalDistance(enemyObj.transform, playerNode);
					if(distance < attackDistance) attackCount++;
					if(distance < messyDistance) messyCount++;
				}
				// Only these three modes change automatically. WIN, LOSE, TITLE and NONE stay
				// until SetMode is called from outside.
				switch(musicMode) {
					case MusicMode.MESSY:
						if(messyCount >= messyCountMax)
							SetMode(MusicMode.ATTACK, 0.5f);
						break;
					case MusicMode.DANGER:
						if(attackCount >= dangerCount)
							SetMode(MusicMode.MESSY, 0.5f);
						break;
					case MusicMode.ATTACK:
						// Trace: in DANGER, two living enemies within 80 units switch to MESSY.
						// Then two within 30 units switch to ATTACK. Once none are within 80
						// units, the music goes back to DANGER.
						if(attackCount == 0) SetMode(MusicMode.DANGER, 0.5f);
						break;
				}
			}
		}

		// Both faders update even without a wave, so their fades still finish.
		musicFaders[0].Update();
		musicFaders[1].Update();
	}

	public void SetMode(MusicMode mode, float fadeInTime) {
		// Asking for the current mode is a no-op, so the track is not restarted.
		if(mode == musicMode) {
			return;
		}
		musicMode = mode;
		MusicFader lastFader = musicFaders[currentFader];
		// For example, if the old track is at 20 s, the new track starts at 20 mod 9.17 ≈ 1.67 s.
		float timeOffset = Mathf.Repeat(lastFader.GetTime(), targetBPS);
		lastFader.FadeOut(fadeInTime);

		currentFader = 1 - currentFader;
		MusicFader nextFader = musicFaders[currentFader];

		nextFader.FadeIn(mode, timeOffset, fadeInTime);
	}

	public void SetVolume(float volume) {
		musicFaders[0].SetVolume(volume);
		musicFaders[1].SetVolume(volume);
	}
}
