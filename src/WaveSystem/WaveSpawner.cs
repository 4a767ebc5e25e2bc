using System;
using UnityEngine;

// On the 'System' object: starts the waves of enemies, one after the other
[Serializable]
public class WaveSpawner : MonoBehaviour {
	// wave path <id> is the level's object WAVEPATH_ROOT + id, a WavePath with WaveNode children
	private static string WAVEPATH_ROOT = "/WavePaths/";

	// Wave path ids:
	//  1: AK47 rifleman walking at the player (the boot camp's first wave)
	//  2: Exploder heading for the town hall (EXPLODE node)
	//  3: AK47 whose path ends at a SHOOTDOOR node, shooting the town hall door
	//  4: RPG
	//  5: AK47 whose path ends at a VANISH node
	//  6: another Exploder heading for the town hall (EXPLODE node)
	private static WaveDef[] waveDefs = new WaveDef[] {
		new WaveDef(10, new int[] {1}),
		new WaveDef(10, new int[] {2}),
		new WaveDef(15, new int[] {1, 3}),
		new WaveDef(15, new int[] {3, 4, 6}),
		new WaveDef(20, new int[] {1, 2, 4, 5}),
		new WaveDef(20, new int[] {1, 3, 4, 5, 6}),
		new WaveDef(20, new int[] {1, 2, 3, 4, 5, 6})
	};

	private static WaveSpawner instance = null;

	private Wave wave = null;

	private int waveIndex = 0;

	public static WaveSpawner GetInstance () {
		return instance;
	}

	public static Transform GetWavePath (int id) {
		GameObject path = GameObject.Find(WAVEPATH_ROOT + id);
		if (!path) return null;

		return path.transform;
	}

	public void Awake () {
		if (instance) throw new Exception("WaveSpawner should be singleton!");

		foreach (WaveDef waveDef in waveDefs) {
			if (!waveDef.Validate()) throw new Exception("WaveDef invalid, check the wave paths in "+WAVEPATH_ROOT);
		}

		instance = this;
	}

	public void Start () {
		FLSystem system = FLSystem.GetInstance();
		if (system && system.skipToWaveMode) waveIndex = Mathf.Max(system.skipToWaveModeNumber - 1, 0);
	}

	public Wave GetWave () {
		return wave;
	}

	public int GetWaveIndex () {
		return waveIndex;
	}

	public void NextWave () {
		wave = new Wave(waveDefs[waveIndex % waveDefs.Length]);
		waveIndex++;
	}

	public void Update () {
		FLSystem system = FLSystem.GetInstance();
		if (!system) return;

		if (wave != null && !wave.Update()) wave = null;

		// in the boot camp BootcampScript starts the waves
		if (wave == null && Persistent.difficulty != Persistent.DIFF_BOOTCAMP) {
			NextWave();
			system.ShowMessage(Language.MESSAGE_NEXTWAVE, wave.GetWaitTimer());
		}

		if (system.debugEnemyHPMode && wave != null) {
			foreach (GameObject obj in wave.GetEnemies()) {
				if (obj) {
					EnemyScript e = (EnemyScript)obj.GetComponent(typeof(EnemyScript));
					if (e && e.IsAlive()) FLSystem.Log(e.GetInfo());
				}
			}
		}
	}

	public void OnGameEnded () {
		instance = null;
	}
}
