/*
 * Shows or hides a weapon made of a main node plus three named child parts. It plays the main
 * animation on every toggle, and each part's animation only when the weapon is shown.
 */
using System;

[Serializable]
public class RPG
	: Weapon
{
	private string[] nodeNames;

	public RPG (string name, bool collected, float firetime, float reloadtime, int ammo, int maxAmmo, int clipAmmo, int clipSize, int bulletDamage, int headshotDamage, int bucketScore, int headshotBucketScore, float errorPerShot)
		: base(name, collected, firetime, reloadtime, ammo, maxAmmo, clipAmmo, clipSize, bulletDamage, headshotDamage, bucketScore, headshotBucketScore, errorPerShot)
	{
		// Set in the constructor so the names exist before InitTransforms calls
		// SetShowWeapon(false).
		nodeNames = new string[]{"RPGCapBack","RPGCapFront","RPGGliders"};
	}
	
	public override void SetShowWeapon (bool toggle)
	{
		weaponNode.renderer.enabled = toggle;
		weaponNode.animation.Play();
		
		UnityEngine.Transform node;
		foreach (string name in nodeNames)
		{
			node = weaponNode.Find(name);
			node.renderer.enabled = toggle;         
			if (toggle)
				node.animation.Play();
		}
	}
}
