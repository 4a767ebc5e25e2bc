/*
 * Drives one enemy along a WavePath. It alternates between walking to the current node and running
 * that node's behaviour, keeping a NodeState for each node index. The caller calls Update every
 * frame until it returns true, which happens once the node index leaves the path.
 */
using System;
using System.Collections;
using UnityEngine;

public enum BehaviourType { WAIT, GOTO, EXPLODE, VANISH, SHOOTDOOR };

[Serializable]
public class PathEvaluator {
	public GameObject entity;
	public EnemyScript enemy;
	public WavePath wave;
	public bool isWalking;
	public int currentNode;
	public Hashtable componentStates;

	/// <summary>
	/// The enemy starts at node 0 in walking mode, so the first Update reports arrival at once.
	/// </summary>
	public PathEvaluator (GameObject entity, EnemyScript enemyScript, WavePath wave) {
		isWalking = true;
		currentNode = 0;
		componentStates = new Hashtable();

		if (!entity) throw new Exception("entity is null");
		if (!enemyScript) throw new Exception("enemyScript is null");
		if (!wave) throw new Exception("wave is null");

		this.entity = entity;
		this.enemy = enemyScript;
		this.wave = wave;

		GameObject node = wave.GetNode(currentNode);
		if (!node) throw new Exception("Node not found");

		Utils.SetTransform(enemy.transform, node.transform);
	}

	public bool Update () {

		GameObject node = wave.GetNode(currentNode);
		if (node) {
			if (isWalking) {
				if (SetWalkTo (node)) isWalking = false;
			} else {
				WaveNode waveNode = (WaveNode)node.GetComponent(typeof(WaveNode));
				if (waveNode) {
					NodeState nodeState = (NodeState)componentStates[currentNode];
					if (nodeState == null) {
						nodeState = new NodeState();
						componentStates.Add(currentNode, nodeState);
					}

					// Reset runs each time the behaviour completes; for EXPLODE and SHOOTDOOR,
					// which do not advance, this repeats every frame.
					if (waveNode.UpdateNode(enemy, nodeState)) {
						nodeState.Reset();

						if (waveNode.nodeType == BehaviourType.GOTO) {
							// data is a one-based node number: data 3 with data2 2 sends the enemy
							// back to index 2 twice and then moves on, because loopCounter
							// survives Reset.
							if (nodeState.loopCounter < waveNode.data2) {
								currentNode = waveNode.data - 1;
								nodeState.loopCounter++;
							} else {
								currentNode++;
							}
							isWalking = true;
						} else if (waveNode.nodeType == BehaviourType.EXPLODE) {
							Vector3 p = FLSystem.GetInstance().GetTownhallDoorPosition();
							if (SetWalkTo(p)) {
								isWalking = true;
								currentNode++;
								enemy.Explode();
							}
						} else if (waveNode.nodeType == BehaviourType.VANISH) {
							isWalking = true;
							currentNode++;
							enemy.Vanish ();
						} else if (waveNode.nodeType == BehaviourType.SHOOTDOOR) {
							enemy.SetWalkSpeed (0);
							enemy.SetShootDoorMode ();
						} else if (waveNode.nodeType == BehaviourType.WAIT) {
							isWalking = true;
							currentNode++;
						}
					}
				} else {	// no node component, just go to the next
					isWalking = true;
					currentNode++;
				}
			}
		} else {
			if (enemy) enemy.SetWalkSpeed(0);
		}

		// True once GetNode returns null for an index past the end.
		return node==null;
	}

	public bool SetWalkTo (GameObject node) {
		return SetWalkTo(node.transform.position);
	}

	public bool SetWalkTo (Vector3 position) {
		Vector3 diff = position - entity.transform.position;
		diff.y = 0;

		float distance = diff.magnitude;

		diff = diff.normalized;
		enemy.SetWalkVector(new Vector2(diff.x,diff.z));
		enemy.SetWalkSpeed(1);

		// The arrival distance scales with run speed: a runSpeed of 5 gives 0.2 units.
		return distance<0.04f*enemy.runSpeed;
	}

	public String GetInfo () {
		return "walking: "+isWalking+" node: "+currentNode;
	}
}
