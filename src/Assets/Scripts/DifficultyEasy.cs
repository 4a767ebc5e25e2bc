/*
 * Assigns the Easy tuning values to the static FLSystem fields. It reassigns the same fields that
 * every other difficulty method sets, so a call replaces any earlier difficulty completely instead
 * of merging with it.
 */
using UnityEngine;
using System;
 	
[Serializable]
public class DifficultyEasy : MonoBehaviour
{
	public static void ApplyDifficulty ()
	{
		FLSystem.enemyDamageAK47 = 2;
		FLSystem.enemyDamageRPG = 25;
		FLSystem.enemyDamagePistol = 3;
		
		FLSystem.exploderDynamiteRadius = 35;
		FLSystem.enemyDamageExploderDynamiteHit = 200;
		FLSystem.playerDamageExploderDynamiteHit = 0;
		
		FLSystem.playerDamagePistolHeadshot = 100;
		FLSystem.playerDamagePistol = 60;
		FLSystem.playerDamageFamas = 50;
		FLSystem.playerDamageFamasHeadshot = 100;
		FLSystem.playerDamageRPG = 200;
		FLSystem.playerDamageRadio = 200;
		FLSystem.playerDamageMinigun = 75;
		FLSystem.playerDamageMinigunHeadshot = 100;
		
		
		
		FLSystem.playerBucketsPistolHit = 10;
		FLSystem.playerBucketsPistolHitHeadshot = 25;
		FLSystem.playerBucketsFamasHit = 10;
		FLSystem.playerBucketsFamasHitHeadshot = 50;
		FLSystem.playerBucketsRPGMaximum = 125;
		FLSystem.playerBucketsRadioMaximum = 250;
		FLSystem.playerBucketsMinigunHit = 10;
		FLSystem.playerBucketsMinigunHitHeadshot = 75;
		
		FLSystem.playerBucketsDynamiteMaximum = 125;
		
		
		FLSystem.playerErrorDecreasePerSecond = 0.02f;
		FLSystem.playerPistolErrorPerShot = 0.002f;
		FLSystem.playerFamasErrorPerShot = 0.002f;
		FLSystem.playerMinigunErrorPerShot = 0.01f;
		
		FLSystem.rigidbodyDamageForceFactor = 10f;
		FLSystem.townhallDoorMaxHitpoints = 300;
		
	
		// 0.01 is the lower of the two normalErrorBase values used across the five sets. Bootcamp
		// uses 0.02 and otherwise matches this set, apart from civilianMaxHP.
		FLSystem.normalErrorBase = 0.01f;
		FLSystem.zoomedErrorBase = 0f;
		FLSystem.maxErrorAccum = 0.05f;
		
		FLSystem.waveWaitTimeFactor = 1f;
		FLSystem.regenerateHPPerSecond = 6f;
		
		FLSystem.enemyPlayerMinimumDot = 0.6f;
		
		FLSystem.civilianCount = 25;
		// 100 is the highest civilianMaxHP of the five sets; the other sets use 50 or 75.
		FLSystem.civilianMaxHP = 100;
		FLSystem.exploderCivilianKills = 5;
		
	}
}
