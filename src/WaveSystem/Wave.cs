/*
 * Tracks one timed wave. Update counts up to the scaled wait time, spawns one enemy per path ID on
 * the frame that time is passed, then counts the living enemies each frame and returns false once
 * none remain.
 */
using System;
using UnityEngine;

[Serializable]
public class Wave {
	public WaveDef waveDef;

	public float waitTime = 0;

	public float spawnTimer = 0;

	UnityScript.Lang.Array enemies = new UnityScript.Lang.Array();

	int aliveCount = 0;

	public Wave (WaveDef waveDef) {
		this.waveDef = waveDef;

		waitTime = FLSystem.waveWaitTimeFactor * this.waveDef.waitTime;
	}

	public float GetWaitTimer () {
		return waitTime;
	}

	public UnityScript.Lang.Array GetEnemies () {
		return enemies;
	}

	public bool Update () {	// returns true when still alive
		if (spawnTimer>waitTime) {

			int num = 0;
			foreach (GameObject obj in enemies) {
				if (obj) {
					EnemyScript e = (EnemyScript)obj.GetComponent(typeof(EnemyScript));
					if (e && e.IsAlive()) ++num;
				}
			}

			// IsActive reads this count, so it stays false until the first Update after spawning.
			aliveCount = num;

			return num>0;
		}

		spawnTimer+=Time.deltaTime;
		// spawnTimer stays above waitTime afterwards, so spawning happens only once.
		if (spawnTimer>waitTime) SpawnEnemies();

		return true;
	}

	public void SpawnEnemies () {
		// A path ID listed twice spawns two enemies on that path.
		foreach ( int pathID in waveDef.paths) {
			Transform p = WaveSpawner.GetWavePath(pathID);
			if (!p) throw new Exception("WavePath not found (although it should be validated!)");

			WavePath wave = (WavePath)p.GetComponent(typeof(WavePath));
			if (!wave) throw new Exception("WavePathScript missing!");

			// create enemy prefab type
			EnemyType type = wave.GetEnemyType();

			GameObject entity = FLSystem.GetInstance().CreateEnemy(type);

			EnemyScript eScript = (EnemyScript)entity.GetComponent(typeof(EnemyScript));
			if (!eScript) throw new Exception("EnemyScript missing!");

			eScript.CreatePathEvaluator(wave);

			enemies.Add(entity);
		}
	}

	public bool IsActive () {
		return aliveCount>0;
	}
}
