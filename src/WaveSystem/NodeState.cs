/*
 * One enemy's progress at one node; Reset keeps loopCounter.
 */
using System;
using UnityEngine;

[Serializable]
public class NodeState {
	public float timer = 0;

	public int nodeIndex = 0;

	public int loopCounter = 0;

	public void Reset () {
		timer = 0;
		nodeIndex = 0;
	}
}
