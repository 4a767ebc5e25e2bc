/*
 * Assigns the Veteran tuning values to the static FLSystem fields. It writes the same full field
 * list as the other difficulty methods, so it leaves nothing behind from a previously applied
 * difficulty.
 */
using UnityEngine;
using System;

[Serializable]
public class DifficultyVeteran : MonoBehaviour
{
	public static void ApplyDifficulty ()
	{
		// The enemy AK47, RPG and pistol values (5, 50 and 10) are the highest of the five sets;
		// Hard shares only the RPG value.
		FLSystem.enemyDamageAK47 = 5;
		FLSystem.enemyDamageRPG = 50;
		FLSystem.enemyDamagePistol = 10;
		
		FLSystem.exploderDynamiteRadius = 20;
		FLSystem.enemyDamageExploderDynamiteHit = 200;
		FLSystem.playerDamageExploderDynamiteHit = 25;
		
		FLSystem.playerDamagePistolHeadshot = 50;
		FLSystem.playerDamagePistol = 30;
		FLSystem.playerDamageFamas = 10;
		FLSystem.playerDamageFamasHeadshot = 50;
		FLSystem.playerDamageRPG = 200;
		FLSystem.playerDamageRadio = 200;
		FLSystem.playerDamageMinigun = 50;
		FLSystem.playerDamageMinigunHeadshot = 50;
		
		
		
		// Every bucket value is twice Hard's; for example, the RPG maximum goes from 500 to 1000.
		// A pistol hit is ten times Bootcamp's (10 to 100).
		FLSystem.playerBucketsPistolHit = 100;
		FLSystem.playerBucketsPistolHitHeadshot = 200;
		FLSystem.playerBucketsFamasHit = 100;
		FLSystem.playerBucketsFamasHitHeadshot = 400;
		FLSystem.playerBucketsRPGMaximum = 1000;
		FLSystem.playerBucketsRadioMaximum = 2000;
		FLSystem.playerBucketsMinigunHit = 100;
		FLSystem.playerBucketsMinigunHitHeadshot = 600;
		
		FLSystem.playerBucketsDynamiteMaximum = 1000;
		
		
		FLSystem.playerErrorDecreasePerSecond = 0.02f;
		FLSystem.playerPistolErrorPerShot = 0.02f;
		FLSystem.playerFamasErrorPerShot = 0.006f;
		// 0.03 is the largest minigun error per shot of the five sets; Hard uses 0.02.
		FLSystem.playerMinigunErrorPerShot = 0.03f;
		
		FLSystem.rigidbodyDamageForceFactor = 10f;
		FLSystem.townhallDoorMaxHitpoints = 300;
		
		
	
		FLSystem.normalErrorBase = 0.02f;
		FLSystem.zoomedErrorBase = 0f;
		FLSystem.maxErrorAccum = 0.05f;
		
		// 0.7 is the smallest wave wait factor of the five sets.
		FLSystem.waveWaitTimeFactor = 0.7f;
		FLSystem.regenerateHPPerSecond = 6f;
		
		FLSystem.enemyPlayerMinimumDot = 0.6f;
		
		FLSystem.civilianCount = 25;
		FLSystem.civilianMaxHP = 50;
		FLSystem.exploderCivilianKills = 5;
	}
}
