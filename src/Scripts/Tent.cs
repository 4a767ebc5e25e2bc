/*
 * Runs an air-support station. Once its cooldown has passed and the player comes within range, it
 * plays a confirmation sound, spawns the support aircraft and starts a coroutine that drops
 * repair, minigun and ammo pickups one after another. The cooldown timer, the tent lights and the
 * tent's own audio switch together between active and spent states. Other code reads the dropped
 * pickups through GetPickup and can stop repair drops with DisableRepairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum PickupType { Ammo, Minigun, Repair };

[Serializable]
public class TentScript : MonoBehaviour {
	/// <summary>
	/// Compared with the squared distance, so 100 means a trigger radius of 10 units.
	/// </summary>
	public float collisionRadiusSquared = 100;

	public float pickupsTimeout = 60f;

	public GameObject ammoPickupPrefab;

	public GameObject minigunPickupPrefab;

	public GameObject repairPickupPrefab;

	public GameObject supportAircraftPrefab;

	public Transform dropAmmoTransform;
	public Transform dropMinigunTransform;
	public Transform dropRepairTransform;

	GameObject ammoPickupInstance;
	GameObject minigunPickupInstance;
	GameObject repairPickupInstance;

	/// <summary>
	/// The Time.time after which the tent can trigger again; zero lets it trigger from the start.
	/// </summary>
	float pickupsTimer = 0f;
	bool disableRepairsMode = false;

	static TentScript instance;

	/// <summary>
	/// Delays in seconds before the repair, minigun and ammo drops; each waits after the previous
	/// one, so the defaults drop at 2, 4 and 6 seconds.
	/// </summary>
	public Vector3 droptimers = new Vector3(2,2,2);
	public Vector3 planePos = new Vector3(8.0f, 25.8f, -88.8f);

	bool activeToggle = true;	// tent default active

	public Color greenLightEnabled = new Color(0,1,0.25f,1);
	public Color greenLightDisabled = new Color(0,0,0,1);
	public Color redLightEnabled = new Color(1,0,0,1);
	public Color redLightDisabled = new Color(0,0,0,1);

	public bool CanUse () {
		return pickupsTimer<Time.time;
	}

	/// <summary>
	/// Each required reference is checked here, so a missing assignment fails on load instead of
	/// mid-game.
	/// </summary>
	public void Awake () {
		if (!ammoPickupPrefab) throw new Exception("ammoPickupPrefab not assigned!");
		if (!minigunPickupPrefab) throw new Exception("minigunPickupPrefab not assigned!");
		if (!repairPickupPrefab) throw new Exception("repairPickupPrefab not assigned!");
		if (!dropAmmoTransform) throw new Exception("dropAmmoTransform not assigned!");
		if (!dropMinigunTransform) throw new Exception("dropMinigunTransform not assigned!");
		if (!dropRepairTransform) throw new Exception("dropRepairTransform not assigned!");
		if (!supportAircraftPrefab) throw new Exception("supportAircraftPrefab not assigned");

		SetActiveLight(true);
	}

	/// <summary>
	/// The green and red lamps show opposite states; a lamp missing from the hierarchy is skipped.
	/// </summary>
	public void SetActiveLight (bool toggle) {
		Transform lamp;

		lamp = transform.Find("HQTent/HQTentGreenLight");
		if (lamp) lamp.renderer.material.color = toggle ? greenLightEnabled : greenLightDisabled;

		lamp = transform.Find("HQTent/HQTentRedLight");
		if (lamp) lamp.renderer.material.color = toggle ? redLightDisabled : redLightEnabled;
	}

	public void Update () {

		if (CanUse()) {

			FLSystem flsys = FLSystem.GetInstance();
			if (flsys) {

				// Runs once when the cooldown ends, switching the lights back on and restarting
				// the tent sound.
				if (!activeToggle) {	// sets the tent to an active mood
					activeToggle = true;
					SetActiveLight(true);
					audio.Play ();
				}

				GameObject player = flsys.GetPlayer();

				float distanceToPlayerSquared = (transform.position-player.transform.position).sqrMagnitude;

				if (distanceToPlayerSquared<collisionRadiusSquared) {

					Sounds.PlayClipAtPoint(transform.position, "p_AirSupportConfirm", Sounds.VOLUME_AIRSUPPORTCONFIRM);
					Instantiate(supportAircraftPrefab, planePos, Quaternion.identity);

					// Setting the cooldown here makes CanUse false from this frame, so a player
					// who stays in range does not trigger again until pickupsTimeout has passed.
					pickupsTimer = Time.time + pickupsTimeout;

					StartCoroutine(DropPickups ());

					SetActiveLight(false);

					activeToggle = false;	// sets the tent to being deactivated if approached by player
					audio.Stop ();
				}
			}

		}

	}

	public IEnumerator DropPickups () {
		Quaternion rotation;

		// for some reason !!!
		rotation = Quaternion.AngleAxis(90,Vector3.left);

		yield return new WaitForSeconds(droptimers.x);

		// A pickup that is still present is not duplicated; one that has been destroyed tests
		// false and is dropped again.
		if (!repairPickupInstance && !disableRepairsMode) repairPickupInstance = (GameObject)Instantiate(repairPickupPrefab, dropRepairTransform.position, rotation);

		yield return new WaitForSeconds(droptimers.y);

		if (!minigunPickupInstance) minigunPickupInstance = (GameObject)Instantiate(minigunPickupPrefab, dropMinigunTransform.position, rotation);

		yield return new WaitForSeconds(droptimers.z);

		if (!ammoPickupInstance) ammoPickupInstance = (GameObject)Instantiate(ammoPickupPrefab, dropAmmoTransform.position, rotation);
	}

	public GameObject GetPickup (PickupType type) {
		GameObject go = null;

		switch (type) {
			case PickupType.Ammo: go = ammoPickupInstance; break;
			case PickupType.Minigun: go = minigunPickupInstance; break;
			case PickupType.Repair: go = repairPickupInstance; break;
			default: go = null; break;
		}

		return go;
	}

	/// <summary>
	/// Also blocks later repair drops, including one from a DropPickups coroutine that is already
	/// waiting.
	/// </summary>
	public void DisableRepairs () {
		disableRepairsMode = true;

		// if there is a repair pickup on the ground, remove it
		if (repairPickupInstance) {
			Destroy(repairPickupInstance);
			repairPickupInstance = null;
		}
	}
}
