/*
 * Describes one wave as a wait time and the path IDs to spawn on.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WaveDef {
	public float waitTime;

	public int[] paths;

	public WaveDef (float waitTime, int[] paths) {
		this.waitTime = waitTime;
		this.paths = paths;
	}

	/// <summary>
	/// Checks every ID and logs each failure instead of stopping at the first.
	/// </summary>
	public bool Validate () {
		bool paramsValid = true;

		foreach (int id in paths) {
			Transform path = WaveSpawner.GetWavePath(id);

			if (!path) {
				Debug.Log("couldn't find wavepath for node: "+id);
				paramsValid = false;
			} else {
				WavePath wavepath = (WavePath)path.GetComponent(typeof(WavePath));
				if (!wavepath) {
					Debug.Log("wavepath "+id+" doesn't have wavepath component");
					paramsValid = false;
				}
			}
		}

		return paramsValid;
	}
}
