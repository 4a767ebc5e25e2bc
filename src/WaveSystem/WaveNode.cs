using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Wave System/Node %k")]
public class WaveNode : MonoBehaviour {
	public BehaviourType nodeType = BehaviourType.WAIT;

	// general data 1
	// (goto) node to goto when done
	public int data = 0;

	// general data 2
	// (goto) looping param
	public int data2 = 0;

	public bool UpdateNode (EnemyScript enemy, NodeState nodeState) {
		if (nodeType == BehaviourType.WAIT) {
			enemy.SetWalkSpeed(0);
			nodeState.timer += Time.deltaTime;
			// For WAIT, data is the wait in seconds. Every other type finishes at once.
			return nodeState.timer>data;
		}
		return true;
	}
}
