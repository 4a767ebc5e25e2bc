/*
 * Extends Weapon with a separate scene object, spawned from the prefab held by FLSystem's
 * instance, whose visibility and animation follow the weapon's own. InitTransforms must run before
 * SetShowWeapon, because SetShowWeapon reads radioTarget and only InitTransforms assigns it.
 */
using UnityEngine;
using System;

[Serializable]
public class Radio : Weapon
{
	public Transform radioTarget;

	/// <summary>
	/// Passes every argument unchanged to Weapon; Radio adds no construction logic of its own.
	/// </summary>
	public Radio(string name, bool collected, float firetime, float reloadtime, int ammo, int maxAmmo, int clipAmmo, int clipSize, int bulletDamage, int headshotDamage, int bucketScore, int headshotBucketScore, float errorPerShot) : base(name, collected, firetime, reloadtime, ammo, maxAmmo, clipAmmo, clipSize, bulletDamage, headshotDamage, bucketScore, headshotBucketScore, errorPerShot)
	{
		
	}
	
	public override void InitTransforms(Transform transform, Transform armature)
	{
		GameObject radioTargetPrefab = FLSystem.GetInstance().radioTargetPrefab;
		// The target is spawned hidden, so it only appears once SetShowWeapon(true) runs.
		GameObject radioTargetGO = (GameObject)UnityEngine.Object.Instantiate(radioTargetPrefab);
		radioTarget = radioTargetGO.transform;
		Utils.setRender(radioTarget, false);
		
		base.InitTransforms(transform, armature);
	}

	public override void SetShowWeapon(bool toggle)
	{
		base.SetShowWeapon(toggle);
		
		AnimationState radioTargetAcquiredState = radioTarget.animation["RadioTargetAcquired"];
		// Showing the weapon switches RadioTargetAcquired off. Hiding the weapon enables that
		// state frozen at time 0 with full weight and zero speed, which holds the target on the
		// clip's first frame.
		if(toggle)
		{
			radioTargetAcquiredState.enabled = false;
			radioTargetAcquiredState.speed = 1;
			radioTargetAcquiredState.weight = 0;
		}
		else
		{
			radioTargetAcquiredState.enabled = true;
			radioTargetAcquiredState.time = 0;
			radioTargetAcquiredState.weight = 1;
			radioTargetAcquiredState.speed = 0;
		}
		
		Utils.setRender(radioTarget, toggle);
	}
}
