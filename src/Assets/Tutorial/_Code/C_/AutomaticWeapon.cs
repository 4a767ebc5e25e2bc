/*
 * Makes a weapon fire repeatedly while the shoot button is held. After each shot it points its
 * update delegate at UpdateShoot, which calls DoButtonDown again once the fire delay has passed.
 */
using System;

[Serializable]
public class AutomaticWeapon
	: Weapon
{
	public AutomaticWeapon (string name, bool collected, float firetime, float reloadtime, int ammo, int maxAmmo, int clipAmmo, int clipSize, int bulletDamage, int headshotDamage, int bucketScore, int headshotBucketScore, float errorPerShot)
		: base(name, collected, firetime, reloadtime, ammo, maxAmmo, clipAmmo, clipSize, bulletDamage, headshotDamage, bucketScore, headshotBucketScore, errorPerShot)
	{
	}
	
	public override WeaponState DoButtonDown ()
	{
		if (CanShoot ()) {
			// Switching to UpdateShoot is what makes the fire automatic; the base class stays in
			// UpdateIdle, which needs a fresh button press for each shot.
			updateFunc = new UpdateFuncName(UpdateShoot);
			Shoot ();
			nextState = UnityEngine.Time.time + firetime;
			return WeaponState.SHOOT;
		} 
		else if (CanReload ()) {
			UpdateReload ();
			return WeaponState.RELOAD;
		}
		else {
			updateFunc = new UpdateFuncName(UpdateIdle);
			UpdateClick ();
			return WeaponState.EMPTY;
		}
	}
	
	public WeaponState UpdateShoot ()
	{
		if (nextState > UnityEngine.Time.time)
			return WeaponState.NOCHANGE;
		
		if (Utils.ShootButton ())
			return DoButtonDown();
		
		updateFunc = new UpdateFuncName(UpdateIdle);
		return WeaponState.IDLE;
	}
}
