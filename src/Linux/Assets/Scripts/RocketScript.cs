/*
 * On any collision the rocket is destroyed, and an RPG explosion with splash damage is spawned at
 * its position.
 */
using UnityEngine;

[System.Serializable]
public class RocketScript : MonoBehaviour {
	public float explosionRadius = 10;

	public void OnCollisionEnter () {
		// Destroy takes effect at the end of the frame, so the transform can still be read below.
		Destroy(gameObject);
		
		FLSystem.GetInstance().SpawnRPGExplosion(transform.position, transform.rotation);
		FLSystem.ApplySplashDamage(transform.position, explosionRadius, FLSystem.playerDamageRPG, FLSystem.enemyDamageRPG, FLSystem.DMG_SPLASH_RPG);
	}
}
