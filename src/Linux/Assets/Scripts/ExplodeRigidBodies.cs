/*
 * On spawn, pushes every rigidbody whose collider lies within radius with an explosion force of
 * power, lifted by upwardsModifier.
 */
using UnityEngine;

[System.Serializable]
public class ExplodeRigidBodies : MonoBehaviour {
	public float radius = 5.0f;
	public float power = 10.0f;
	public float upwardsModifier = 3.0f;
	
	public void Start () {
		Vector3 explosionPosition = transform.position;
		Collider[] colliders = Physics.OverlapSphere (explosionPosition, radius);
		foreach (Collider hit in colliders) {
			if (hit && hit.rigidbody)
			{
				hit.rigidbody.AddExplosionForce(power, explosionPosition, radius, upwardsModifier);
			}
		}
	}
}
