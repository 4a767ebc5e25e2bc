/*
 * Holds the player's fixed weapon list and the index of the weapon that is shown. InitWeapons must
 * run before Start, because Start attaches each weapon to the character rig, shows the current one
 * and reads clip lengths into the weapons. Switching hides and resets the old weapon, then shows
 * and resets the new one. It also pushes the shared static Weapon.nextState 0.4 seconds ahead. In
 * much-ammo mode Start also marks every weapon collected.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (ThirdPersonController))]
[AddComponentMenu ("Third Person Player/Player Weapon System")]
public class PlayerWeaponSystem : MonoBehaviour {
	/// <summary>
	/// InitWeapons builds this in the order pistol, Famas, RPG, radio, minigun, and the code
	/// indexes it with the Weapons constants, so those constants must match this order.
	/// </summary>
	private Weapon[] weapons;
	
	private int currentWeapon = 0;

	private static float weaponSwitchTime = 0.4f;
	public static string[] weaponNames = new string[] {"Pistol",
										"Famas",
										"RPG",
										"Radio",
										"Minigun"
										};

	/// <summary>
	/// Walks away from the current slot in steps of offset, wrapping once around the end, and takes
	/// the first collected weapon. With 5 weapons, current 4 and offset +1, it tries 0, 1, 2, 3 in
	/// turn.
	/// </summary>
	public Weapon SelectNextWeapon(int offset) {
		for (int i = 1; i < weapons.Length; i++) {
			int index = currentWeapon + offset * i;
			
			if (index < 0)
				index += weapons.Length;
			
			if (index >= weapons.Length)
				index -= weapons.Length;
			
			Weapon nextWeapon = weapons[index];
			if (!nextWeapon.collected)
				continue;
			
			Weapon weapon = weapons[currentWeapon];
			weapon.SetShowWeapon(false);
			weapon.ResetState();
			nextWeapon.SetShowWeapon(true);
			nextWeapon.ResetState();
			currentWeapon = index;
			break;
		}
		
		// This delay is applied even when no other weapon was collected and the selection stayed
		// the same.
		Weapon.nextState = Time.time + weaponSwitchTime;
		return weapons[currentWeapon];
	}
	
	/// <summary>
	/// Checks neither the range of index nor the collected flag, so the caller must pass a valid
	/// slot.
	/// </summary>
	public Weapon SelectWeapon(int index) {
		weapons[currentWeapon].SetShowWeapon(false);
		weapons[currentWeapon].ResetState();
		currentWeapon = index;
		weapons[currentWeapon].SetShowWeapon(true);
		weapons[currentWeapon].ResetState();

		Weapon.nextState = Time.time + weaponSwitchTime;
		return weapons[currentWeapon];
	}

	
	public int GetCurrentWeaponIndex()
	{
		return currentWeapon;
	}
	
	public Weapon GetCurrentWeapon() {
		return weapons[currentWeapon];
	}
	
	public Weapon GetWeapon(int index) {
		return weapons[index];
	}
	
	public void InventoryAdd(int weaponID) {
		weapons[weaponID].collected = true;
	}
	
	public void InitWeapons() {
		weapons = new Weapon[] {
			new Weapon(weaponNames[Weapons.PISTOL], true, 0.5f, 2, 0, 0, 7, 7, FLSystem.playerDamagePistol, FLSystem.playerDamagePistolHeadshot, FLSystem.playerBucketsPistolHit, FLSystem.playerBucketsPistolHitHeadshot, FLSystem.playerPistolErrorPerShot),
			new AutomaticWeapon(weaponNames[Weapons.FAMAS], true, 0.3f, 2, 300, 400, 16, 16, FLSystem.playerDamageFamas, FLSystem.playerDamageFamasHeadshot, FLSystem.playerBucketsPistolHit, FLSystem.playerBucketsPistolHitHeadshot, FLSystem.playerFamasErrorPerShot),
			new RPG(weaponNames[Weapons.RPG], true, 1, 2, 0, 4, 4, 4, FLSystem.playerDamageRPG, 0 /* headshot not used */, FLSystem.playerBucketsRPGMaximum, 0, 0f),
			new Radio(weaponNames[Weapons.RADIO], true, 1, 2, 0, 1, 1, 1, FLSystem.playerDamageRadio, 0 /* headshot not used */, FLSystem.playerBucketsRadioMaximum, 0, 0f),
			new Minigun(weaponNames[Weapons.MINIGUN], false, 0.064f, 2, 0, 250, 250, 250, FLSystem.playerDamageMinigun, FLSystem.playerDamageMinigunHeadshot, FLSystem.playerBucketsMinigunHit, FLSystem.playerBucketsMinigunHitHeadshot, FLSystem.playerMinigunErrorPerShot)
		};
		
		if (FLSystem.playerDamagePistol == -1)
			Debug.Log("pistol damage not set!");
	}
	
	public void Start() {
		// Needs the child path PlayerCharacterFBX/PlayerArmature. Only the weapon at currentWeapon
		// is made visible, and that is slot 0, the pistol, at start.
		Transform armature = transform.Find("PlayerCharacterFBX/PlayerArmature");
		
		for (int i = 0; i < weapons.Length; i++) {
			Weapon weapon = weapons[i];
			weapon.InitTransforms(transform, armature);
			
			if (i == currentWeapon)
				weapon.SetShowWeapon(true);
		}
		
		// Every weapon becomes collected, and each weapon with a nonzero maxAmmo gets 1000 reserve
		// ammo and a full clip.
		if(FLSystem.GetInstance().muchAmmoMode == true){
			for(int i = 0; i<weapons.Length; i++){
				if(weapons[i].maxAmmo != 0)
				{
					weapons[i].maxAmmo=1000;
					weapons[i].ammo=1000;
					weapons[i].clipAmmo = weapons[i].clipSize;
				}
				weapons[i].collected = true;
			}
		}

		// Pistol and Famas timings are set to the lengths of their reload and shoot animation
		// clips.
		Animation animation = transform.Find("PlayerCharacterFBX").animation;
		
		Weapon pistol = weapons[Weapons.PISTOL];
		pistol.reloadtime = animation["Pistol_Reload"].length;
		
		Weapon famas = weapons[Weapons.FAMAS];
		famas.reloadtime = animation["Famas_Reload"].length;
		famas.firetime = animation["Famas_Shoot"].length;
	}
}
