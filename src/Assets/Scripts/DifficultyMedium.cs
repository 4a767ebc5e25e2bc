/*
 * Assigns the Medium tuning values to the static FLSystem fields. It sets the same complete field
 * list as the other difficulty methods, so calling it fully replaces whatever difficulty was
 * applied before.
 */
using UnityEngine;
using System;

[Serializable]
public class DifficultyMedium : MonoBehaviour
{
	public static void ApplyDifficulty ()
	{
		FLSystem.enemyDamageAK47 = 3;
		FLSystem.enemyDamageRPG = 25;
		FLSystem.enemyDamagePistol = 5;
		
		FLSystem.exploderDynamiteRadius = 30;
		FLSystem.enemyDamageExploderDynamiteHit = 200;
		FLSystem.playerDamageExploderDynamiteHit = 15;
		
		FLSystem.playerDamagePistolHeadshot = 100;
		FLSystem.playerDamagePistol = 50;
		FLSystem.playerDamageFamas = 25;
		FLSystem.playerDamageFamasHeadshot = 100;
		FLSystem.playerDamageRPG = 200;
		FLSystem.playerDamageRadio = 200;
		FLSystem.playerDamageMinigun = 75;
		FLSystem.playerDamageMinigunHeadshot = 100;
		
		
		
		// These bucket values are exactly half of Hard's but are not a fixed multiple of
		// Bootcamp's. A pistol hit is 2.5 times Bootcamp's (10 to 25), but a pistol headshot is
		// only twice Bootcamp's (25 to 50).
		FLSystem.playerBucketsPistolHit = 25;
		FLSystem.playerBucketsPistolHitHeadshot = 50;
		FLSystem.playerBucketsFamasHit = 25;
		FLSystem.playerBucketsFamasHitHeadshot = 100;
		FLSystem.playerBucketsRPGMaximum = 250;
		FLSystem.playerBucketsRadioMaximum = 500;
		FLSystem.playerBucketsMinigunHit = 25;
		FLSystem.playerBucketsMinigunHitHeadshot = 150;
		
		FLSystem.playerBucketsDynamiteMaximum = 250;
		
		
		FLSystem.playerErrorDecreasePerSecond = 0.02f;
		FLSystem.playerPistolErrorPerShot = 0.008f;
		FLSystem.playerFamasErrorPerShot = 0.004f;
		FLSystem.playerMinigunErrorPerShot = 0.01f;
		
		FLSystem.rigidbodyDamageForceFactor = 10f;
		FLSystem.townhallDoorMaxHitpoints = 300;
		
		
	
		FLSystem.normalErrorBase = 0.01f;
		FLSystem.zoomedErrorBase = 0f;
		FLSystem.maxErrorAccum = 0.05f;
		
		// 0.9 places Medium between Easy's 1 and Hard's 0.8.
		FLSystem.waveWaitTimeFactor = 0.9f;
		FLSystem.regenerateHPPerSecond = 6f;
		
		FLSystem.enemyPlayerMinimumDot = 0.6f;
		
		FLSystem.civilianCount = 25;
		// 75 lies between Easy's 100 and the 50 used by Bootcamp, Hard and Veteran.
		FLSystem.civilianMaxHP = 75;
		FLSystem.exploderCivilianKills = 5;
	}
}
