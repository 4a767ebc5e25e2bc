/*
 * Assigns the Hard tuning values to the static FLSystem fields, overwriting every field the other
 * difficulty methods write. Because of that, the result does not depend on which difficulty was
 * applied before.
 */
using UnityEngine;
using System;

[Serializable]
public class DifficultyHard : MonoBehaviour
{
	public static void ApplyDifficulty ()
	{
		FLSystem.enemyDamageAK47 = 3;
		FLSystem.enemyDamageRPG = 50;
		FLSystem.enemyDamagePistol = 5;
		
		FLSystem.exploderDynamiteRadius = 25;
		FLSystem.enemyDamageExploderDynamiteHit = 200;
		FLSystem.playerDamageExploderDynamiteHit = 25;
		
		FLSystem.playerDamagePistolHeadshot = 75;
		FLSystem.playerDamagePistol = 40;
		// The Famas body-hit value drops to 10 here from 25 in Medium, while its headshot value
		// falls only from 100 to 75.
		FLSystem.playerDamageFamas = 10;
		FLSystem.playerDamageFamasHeadshot = 75;
		FLSystem.playerDamageRPG = 200;
		FLSystem.playerDamageRadio = 200;
		FLSystem.playerDamageMinigun = 50;
		FLSystem.playerDamageMinigunHeadshot = 75;
		
		
		
		// Every bucket value here is exactly double Medium's. For example, a pistol hit goes from
		// 25 to 50 and the RPG maximum from 250 to 500.
		FLSystem.playerBucketsPistolHit = 50;
		FLSystem.playerBucketsPistolHitHeadshot = 100;
		FLSystem.playerBucketsFamasHit = 50;
		FLSystem.playerBucketsFamasHitHeadshot = 200;
		FLSystem.playerBucketsRPGMaximum = 500;
		FLSystem.playerBucketsRadioMaximum = 1000;
		FLSystem.playerBucketsMinigunHit = 50;
		FLSystem.playerBucketsMinigunHitHeadshot = 300;
		
		FLSystem.playerBucketsDynamiteMaximum = 500;
		
		
		FLSystem.playerErrorDecreasePerSecond = 0.02f;
		FLSystem.playerPistolErrorPerShot = 0.02f;
		FLSystem.playerFamasErrorPerShot = 0.006f;
		FLSystem.playerMinigunErrorPerShot = 0.02f;
		
		FLSystem.rigidbodyDamageForceFactor = 10f;
		FLSystem.townhallDoorMaxHitpoints = 300;
		
		
	
		FLSystem.normalErrorBase = 0.02f;
		FLSystem.zoomedErrorBase = 0f;
		FLSystem.maxErrorAccum = 0.05f;
		
		// 0.8 sits between Medium's 0.9 and Veteran's 0.7; Easy and Bootcamp use 1.
		FLSystem.waveWaitTimeFactor = 0.8f;
		FLSystem.regenerateHPPerSecond = 6f;
		
		FLSystem.enemyPlayerMinimumDot = 0.6f;
		
		FLSystem.civilianCount = 25;
		FLSystem.civilianMaxHP = 50;
		FLSystem.exploderCivilianKills = 5;
	}
}
