/*
 * Drives a weapon that must spin its barrel up before firing and spin it down afterwards, keeping
 * the barrel animation in step with how far the spin has got. DoButtonDown starts spin-up and
 * hands control to UpdateShootMinigun, which fires every 0.1 s once spin-up ends and switches to
 * UpdateStop on release or an empty clip. UpdateStop returns to spin-up if the button is pressed
 * again before spin-down finishes. nozzleSpeed holds the spin fraction from 0 to 1 and stateTimer
 * a virtual spin-up start, so a partial spin carries across each switch.
 */
using System;

[Serializable]
public class Minigun
	: Weapon
{
	/// <summary>
	/// Seconds for a full spin-up and a full spin-down.
	/// </summary>
	private static float startTime = 0.357f;
	private static float stopTime = 0.533f;

	public float stateTimer = 0f;
	public float nozzleSpeed = 0f;

	public UnityEngine.Animation barrel;
	public UnityEngine.Transform barrelNode;

	public Minigun (string name, bool collected, float firetime, float reloadtime, int ammo, int maxAmmo, int clipAmmo, int clipSize, int bulletDamage, int headshotDamage, int bucketScore, int headshotBucketScore, float errorPerShot)
		: base(name, collected, firetime, reloadtime, ammo, maxAmmo, clipAmmo, clipSize, bulletDamage, headshotDamage, bucketScore, headshotBucketScore, errorPerShot)
	{
	}
	
	public override void InitTransforms (UnityEngine.Transform transform, UnityEngine.Transform armature)
	{
		UnityEngine.Transform node = Utils.localFind(transform, name+"_FBX/"+name);
		
		barrelNode = node.Find("Minigun_barrel");
		if (!barrelNode)
			throw new System.Exception("Barrel not found!");
		
		barrel = barrelNode.animation;
		
		// Called last because the base ends by hiding the weapon through SetShowWeapon, which here
		// reads barrelNode.
		base.InitTransforms(transform, armature);
	}
	
	//Nozzle speed relativeness
	public void UpdateBarrel (WeaponState state)
	{
		if (state == WeaponState.START)
		{
			barrel.Play("start");
			barrel["start"].normalizedTime = nozzleSpeed;
		}
		else if (state == WeaponState.SHOOT)
		{
			barrel.Play("shoot");
		}
		else if (state == WeaponState.STOP)
		{
			barrel.Play("stop");
			barrel["stop"].normalizedTime = 1-nozzleSpeed;
		}
	}
	
	public override WeaponState DoButtonDown ()
	{
		nextState = UnityEngine.Time.time + startTime;
		updateFunc = new UpdateFuncName(UpdateShootMinigun);
		stateTimer = UnityEngine.Time.time;
		nozzleSpeed = 0f;
		UpdateBarrel(WeaponState.START);
		return WeaponState.START;
	}
	
	public WeaponState UpdateShootMinigun ()
	{
		if (!Utils.ShootButton ()){
			// Fraction of spin-up reached; e.g. releasing 0.1785 s after the start gives 0.5, so
			// spin-down lasts 0.2665 s and the stop clip starts halfway through.
			nozzleSpeed = UnityEngine.Mathf.Min(1f, (UnityEngine.Time.time - stateTimer)/startTime);
			nextState = UnityEngine.Time.time + nozzleSpeed * stopTime;
			stateTimer = UnityEngine.Time.time - (1-nozzleSpeed)*stopTime;
			updateFunc = new UpdateFuncName(UpdateStop);
			UpdateBarrel(WeaponState.STOP);
			return WeaponState.STOP;
		}
		if (nextState > UnityEngine.Time.time)
			return WeaponState.NOCHANGE;
		
		//Added third person barrel animation. Need to cross-fade it in all the time,
		//to finish first person animation...
		barrel.CrossFade("shoot", 0); 
		
		if (CanShoot ()){
			nextState = UnityEngine.Time.time + 0.1f;
			Shoot ();
			return WeaponState.SHOOT;
		}
		else{ //Can't shoot, so revert to idle
			stateTimer = UnityEngine.Time.time;
			updateFunc = new UpdateFuncName(UpdateStop);
			nozzleSpeed = 1f;
			nextState = UnityEngine.Time.time + stopTime;
			UpdateBarrel(WeaponState.STOP);
			return WeaponState.STOP;
		}
	}
	
	public WeaponState UpdateStop ()
	{
		if (Utils.ShootButtonDown ()){
			// The remaining spin-down fraction becomes the starting spin; e.g. 0.2 s left of 0.533
			// gives 0.375, so spin-up needs only 0.625 × 0.357 ≈ 0.223 s more.
			nozzleSpeed = UnityEngine.Mathf.Max(0, (nextState - UnityEngine.Time.time)/stopTime);
			nextState = UnityEngine.Time.time + (1-nozzleSpeed)*startTime;
			stateTimer = UnityEngine.Time.time - nozzleSpeed*startTime;
			updateFunc = new UpdateFuncName(UpdateShootMinigun);
			UpdateBarrel(WeaponState.START);
			return WeaponState.START;
		}
		
		if (nextState > UnityEngine.Time.time)
			return WeaponState.NOCHANGE;
		
		updateFunc = new UpdateFuncName(UpdateIdle);
		return WeaponState.IDLE;
	}
	
	public override void SetShowWeapon (bool toggle)
	{
		if (weaponNode.renderer){
			weaponNode.renderer.enabled = toggle;
			if (barrelNode.renderer){
				barrelNode.renderer.enabled = toggle;
			}
		}
	}

}
