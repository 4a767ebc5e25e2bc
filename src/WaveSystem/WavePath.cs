/*
 * Holds a path's nodes, its direct children in hierarchy order, collected in Awake. GetNode
 * returns null outside that range, which ends a PathEvaluator, and an empty path throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WavePath : MonoBehaviour {

	GameObject[] nodes;

	public EnemyType enemyType = EnemyType.AK47;

	public GameObject GetNode (int number) {
		if ( number<0 || number>=nodes.Length) return null;

		return nodes[number];
	}

	public void Awake () {
		List<GameObject> list = new List<GameObject>();
		foreach (Transform child in transform) {
			list.Add(child.gameObject);
		}
		nodes = list.ToArray();

		if (nodes.Length == 0) throw new Exception("WavePath "+name+" is empty!");
	}

	public EnemyType GetEnemyType() {
		return enemyType;
	}
}
