/*
 * A scene-wide singleton MonoBehaviour that holds the game's tuning values and drives one match.
 * Awake checks every prefab reference, boots the persistent object, lets the chosen difficulty
 * class fill the static tuning fields, checks that none were left unset, then registers the
 * instance and finds the player. Start records the townhall door positions and the particle
 * emitters. Damage flows from ApplySplashDamage or HandleDamage into HitDoor and
 * ExplodeTownHallDoor, which can call EndTrigger. EndTrigger runs the win or lose coroutine, which
 * reaches NextScene, Terminate and the "Score" level. The townhall state, door HP and civilian
 * counters are shared by these methods.
 */
using System;
using UnityEngine;
using System.Collections;

// Gameobject 'System' with game system tasks
[Serializable]
public class FLSystem : MonoBehaviour {	
	/// <summary>
	/// Every tuning field from here to exploderCivilianKills starts at -1, so
	/// ValidateDifficultySetting throws if the applied difficulty class left one unset; a real
	/// value of exactly -1 would also be rejected.
	/// </summary>
	public static int enemyDamageAK47 = -1;
	public static int enemyDamageRPG = -1;
	public static int enemyDamagePistol = -1;
	public static int exploderDynamiteRadius = -1;
	public static int enemyDamageExploderDynamiteHit = -1;
	public static int playerDamageExploderDynamiteHit = -1;
	public static int playerDamagePistolHeadshot = -1;
	public static int playerDamagePistol = -1;
	public static int playerDamageFamas = -1;
	public static int playerDamageFamasHeadshot = -1;
	public static int playerDamageRPG = -1;
	public static int playerDamageRadio = -1;
	public static int playerDamageMinigun = -1;
	public static int playerDamageMinigunHeadshot = -1;
	
	public static int playerBucketsPistolHit = -1;
	public static int playerBucketsPistolHitHeadshot = -1;
	public static int playerBucketsFamasHit = -1;
	public static int playerBucketsFamasHitHeadshot = -1;
	public static int playerBucketsRPGMaximum = -1;
	public static int playerBucketsRadioMaximum = -1;
	public static int playerBucketsMinigunHit = -1;
	public static int playerBucketsMinigunHitHeadshot = -1;
	public static int playerBucketsDynamiteMaximum = -1;
	
	public static float playerErrorDecreasePerSecond = -1;
	public static float playerPistolErrorPerShot = -1;
	public static float playerFamasErrorPerShot = -1;
	public static float playerMinigunErrorPerShot = -1;
	public static float rigidbodyDamageForceFactor = -1;
	public static int townhallDoorMaxHitpoints = -1;
	public static float normalErrorBase = -1;
	public static float zoomedErrorBase = -1;
	public static float maxErrorAccum = -1;
	public static float waveWaitTimeFactor = -1;
	public static float regenerateHPPerSecond = -1;
	public static float enemyPlayerMinimumDot = -1;
	public static float civilianCount = -1;
	public static float civilianMaxHP = -1;
	public static float exploderCivilianKills = -1;
	/// <summary>
	/// The four fields from here to playerJumpSpeed have working defaults and are not passed to
	/// ValidateDifficultySetting, so a difficulty class may leave them alone.
	/// </summary>
	public static float exploderApproachTownhallRadius = 50;
	public static bool allowWeaponSwitch = true;
	public static float playerGravity = -20;
	public static float playerJumpSpeed = 8;

	/// <summary>
	/// Static, so it survives scene loads; Awake resets it, and EndTrigger sets it so the end
	/// sequence can start only once.
	/// </summary>
	public static bool endSequenceMode = false;
	
	/// <summary>
	/// Frame number of the last Log call, used to clear the debug text once per frame.
	/// </summary>
	private static int lastFrame = 0;
	
	// splash damage types for HandleDamageFunction
	public static int DMG_SPLASH_RPG = 1;
	public static int DMG_SPLASH_RADIO = 2;
	public static int DMG_SPLASH_DYNAMITE = 3;
	/// <summary>
	/// Only the three splash codes select a bucket maximum in ApplySplashDamage; any other code,
	/// DMG_BULLET included, leaves the maximum at 0, so no buckets are scored.
	/// </summary>
	public static int DMG_BULLET = 4;
	
	public GameObject persistentPrefab;
	public GameObject explodeEnemy;
	public GameObject explodeRPG;
	public GameObject airraidExplosion;
	public GameObject explodeMinefield;
	public GameObject enemyPrefabAK47;
	public GameObject enemyPrefabRPG;
	public GameObject enemyPrefabExploder;
	public GameObject rocketPrefab;
	public GameObject radioTargetPrefab;
	public GameObject airsupportPrefab;
	public GameObject winSequencePrefab;
	public GameObject messagePrefab;
	public GameObject bloodBlastPrefab;
	public GameObject chickenExplodePrefab;
	public GameObject headExplodePrefab;
	public GameObject bootcampPrefab;
	public GameObject ingameMenuPrefab;
	
	
	private GameObject player;
	
	public bool overrideAttackMode = false;
	
	public bool hyperSpeedMode = false;
	public float hyperSpeedModeSpeed = 30;

	public bool skipToWaveMode = false;
	public bool debugEnemyHPMode = false;
	
	// used when skipToWaveMode is true
	public int skipToWaveModeNumber = 1;
	
	public bool muchAmmoMode = false;

	public bool debugSomething = false;
	
	public bool playerInvincibleMode = false;
	
	public bool alternateWavesMode = false;
	
	/// <summary>
	/// Set at the end of Awake and cleared by OnGameEnded; a second Awake while it is still set
	/// throws.
	/// </summary>
	private static FLSystem instance;

	/// <summary>
	/// Six positions, one per barricade, indexed by townHallState in GetTownhallDoorPosition.
	/// </summary>
	private Vector3[] townhallDoorPositions;
	/// <summary>
	/// Restored to townhallDoorMaxHitpoints whenever a door blows or is repaired, so each barricade
	/// takes the full hit points again.
	/// </summary>
	private int townhallDoorHP = -1;
	private Vector3 townhallDoorShootPos;
	
	/// <summary>
	/// Number of barricades lost, from 0 to 5; at 5, hits on the door damage civilians instead of a
	/// barricade.
	/// </summary>
	private int townHallState = 0;
	
	/// <summary>
	/// Hit points of the civilian currently being hurt; in HitDoor, damage past zero carries over
	/// to the next civilian.
	/// </summary>
	private float townhallCivHP;
	private float civiliansLeft;
	
	// system wide particle emitters
	private ParticleEmitter[] particleEmitters;
	
	/// <summary>
	/// Rotating sound variant (0, 1, 2 maps to A, B, C) per emitter type; only the terrain and wall
	/// slots are advanced.
	/// </summary>
	private int[] impactIndices = new int[3] {0,0,0};

	/// <summary>
	/// At most one message object exists at a time; ShowMessage replaces it and EndTrigger removes
	/// it.
	/// </summary>
	private GameObject currentMessage = null;

	public Vector3 terrainImpactOffset = new Vector3(0, 2.2f, 0);			// Offset bullet impact emits
	/// <summary>
	/// These constants index the particleEmitters array, filled in this order by
	/// InitParticleEmitters.
	/// </summary>
	public static int EMIT_TERRAINIMPACT = 0;
	public static int EMIT_BLOODIMPACT = 1;
	public static int EMIT_WALLIMPACT = 2;
	public static int EMIT_FOOTSTEPCLOUD = 3;
	
	private GameObject menuInstance;
	
	/// <summary>
	/// Maps the enemy type to its prefab, which Awake has checked, instantiates it and activates
	/// the copy; a type without a case throws.
	/// </summary>
	public GameObject CreateEnemy(EnemyType type) {
		GameObject prefab = null;
		
		switch(type) {
			case EnemyType.AK47: 		
				prefab = this.enemyPrefabAK47;
				break;
				
			case EnemyType.RPG: 			
				prefab = this.enemyPrefabRPG;
				break;
				
			case EnemyType.Exploder:
				prefab = this.enemyPrefabExploder;
				break;
				
			default: 
				throw new Exception("Unknown enemy");
		}
		
		GameObject instance = (GameObject) Instantiate(prefab);
		
		instance.active = true;
		
		return instance;
	}
	
		
	public void Awake() {
		allowWeaponSwitch = true;
		
		if(instance)
			throw new Exception("Singleton initialized twice");
		
		if(!explodeEnemy)		
			throw new Exception("EnemyExplode not assigned");
		
		if(!explodeRPG)		
			throw new Exception("explodeRPG not assigned");
		
		if (!explodeMinefield)		
			throw new Exception("explodeMinefield not assigned");	
		
		if(!enemyPrefabAK47)		
			throw new Exception("enemyPrefabAK47 not assigned");
		
		if(!enemyPrefabRPG)		
			throw new Exception("enemyPrefabRPG not assigned");
		
		if(!enemyPrefabExploder)		
			throw new Exception("enemyPrefabExploder not assigned");
		
		if(!rocketPrefab)		
			throw new Exception("rocketPrefab not assigned");
		
		if(!radioTargetPrefab)		
			throw new Exception("radioTargetPrefab not assigned");
		
		if(!airsupportPrefab)		
			throw new Exception("airsupportPrefab not assigned");	
		
		if(!winSequencePrefab)		
			throw new Exception("winSequencePrefab not assigned");	
		
		if(!messagePrefab)		
			throw new Exception("messagePrefab not assigned");	
		
		if(!persistentPrefab)		
			throw new Exception("Please assign persistentPrefab");	
		
		if(!bloodBlastPrefab)		
			throw new Exception("Please assign bloodBlastPrefab");	
		
		if(!chickenExplodePrefab)		
			throw new Exception("Please assign chickenExplodePrefab");	
		
		if(!headExplodePrefab)		
			throw new Exception("Please assign headExplodePrefab");
		
		if(!bootcampPrefab)		
			throw new Exception("Please assign bootcampPrefab");	
		
		if(!ingameMenuPrefab)		
			throw new Exception("Please assign ingameMenuPrefab");	
		
		// Must run before Persistent.difficulty is read, since that value lives on the persistent
		// object.
		Persistent.Bootstrap(persistentPrefab);
		
		int diff = Persistent.difficulty;
		
		// At most one branch matches; if none does, the static fields keep their current values,
		// which are still -1 unless a difficulty was applied earlier in the process, and the
		// validation below throws.
		if (diff == Persistent.DIFF_BOOTCAMP)
			DifficultyBootCamp.ApplyDifficulty();
		
		if (diff == Persistent.DIFF_EASY)
			DifficultyEasy.ApplyDifficulty();
		
		if (diff == Persistent.DIFF_MEDIUM)
			DifficultyMedium.ApplyDifficulty();
		
		if (diff == Persistent.DIFF_HARD)
			DifficultyHard.ApplyDifficulty();
		
		if (diff == Persistent.DIFF_VETERAN)
			DifficultyVeteran.ApplyDifficulty();
			
		this.ValidateDifficultySetting();
		
		
		if (hyperSpeedMode)
			Debug.Log("System in hyperspeedmode!");
		
		if (overrideAttackMode)
			Debug.Log("System in overrideAttackMode!");
			
		if (skipToWaveMode)
			Debug.Log("SkipToWaveMode is enabled");
		
		if (debugEnemyHPMode)
			Debug.Log("DebugEnemyHPMode is enabled");
			
		if (muchAmmoMode)
			Debug.Log("MuchAmmoMode is enabled");
		
		// Assigned only after all checks pass, so an Awake that throws leaves no registered
		// instance.
		instance = this;

		player = GameObject.Find("/PlayerPrefab");
		
		if(!player) 
			throw new Exception("Couldn't find player");
		
		// Set player as listener
		Sounds.SetPlayerAudio(player.audio);
		Sounds.InitSounds(Sounds.SOUNDS_GAME);
		
		GetPlayerController().InitWeapons();
		
		endSequenceMode = false;
		
		// These counters are read from tuning values, so they must be set after the difficulty has
		// been applied.
		townhallDoorHP = FLSystem.townhallDoorMaxHitpoints;
		townhallCivHP = FLSystem.civilianMaxHP;
		civiliansLeft = FLSystem.civilianCount;
	}
	
	// Access global instance
	public static FLSystem GetInstance() {
		return instance;
	}
	
	public void Start() {
		Persistent.GetInstance().settings.Validate();
		Persistent.SetLockCursor(true);
		MusicScript.GetInstance().SetMode(MusicMode.DANGER, Persistent.fadeInMusic);
		
		// We do not have a useful default leve for the townhall
		// so the initial value is an empty (but congruent)
		// array. Replace it here with a congruent array filled with
		// elements with the correct values
		InitTownHallDoorPositions();
		InitParticleEmitters();

		// Door shoot position is fixed once here; GetTownhallShootPosition returns it unchanged
		// for the rest of the scene.
		townhallDoorShootPos = GameObject.FindWithTag("TownhallDoor").transform.position;
 
		
		if (Persistent.difficulty == Persistent.DIFF_BOOTCAMP)
			Instantiate(bootcampPrefab);
	}
	
	/// <summary>
	/// Reads the marker objects Target1 to Target6 into slots 0 to 5 and destroys the markers, so
	/// this can succeed only once per scene.
	/// </summary>
	private void InitTownHallDoorPositions() {
		var numDoors = 6;
		townhallDoorPositions = (new Vector3[numDoors]); 
		
		// Fill positions from levels
		for (int i = 1; i <= numDoors; i++) {
			// A missing marker throws, so a level must provide all six.
			var go = GameObject.Find("/LevelData/TownHallDoor/Target" + i);
			
			if (!go)
				throw new Exception("Couldn't find townhall door target " + i);
			
			townhallDoorPositions[i-1] = go.transform.position;
			
			Destroy(go);
		}
	}
	
	public Vector3 GetPlayerPosition() {
		return player.transform.position;
	}
	
	public GameObject GetPlayer() {
		return player;
	}
	
	public ThirdPersonController GetPlayerController() {
		return (ThirdPersonController) player.GetComponent(typeof(ThirdPersonController));
	}
	
	public void Update() {
		if(!instance)
			return;
		
		if (debugSomething)
			Log("state: " + townHallState + " doorHP: " + townhallDoorHP + " townhallCivHP: " + townhallCivHP);
		
		// Hide/show cursor
		if(Screen.lockCursor == true) {
			// Escape only unlocks the cursor; on the next frame the unlocked-cursor branch opens
			// the menu.
			if(Input.GetKeyDown("escape")) {
				Persistent.SetLockCursor(false);
			}
		}
		else if(!menuInstance) {
			// Opens the menu whenever the cursor is unlocked and no menu exists, whatever unlocked
			// it.
			StartIngameMenu();
		}
	}
	
	// Get a ParticleEmitter by name
	private ParticleEmitter GetParticleEmitter(string name) {
		Transform t = transform.Find(name);
		if (!t)
			throw new Exception("Couldn't find " + name);
		
		return t.gameObject.particleEmitter;
	}
	
	private void InitParticleEmitters() {
		particleEmitters = new ParticleEmitter[4];
		particleEmitters[EMIT_TERRAINIMPACT] = GetParticleEmitter("BulletGroundImpact");
		particleEmitters[EMIT_BLOODIMPACT] = GetParticleEmitter("BulletBloodImpact");
		particleEmitters[EMIT_WALLIMPACT] = GetParticleEmitter("BulletWallImpact");
		particleEmitters[EMIT_FOOTSTEPCLOUD] = GetParticleEmitter("FootStepDust");
	}
	
	/// <summary>
	/// Picks an emitter and a sound by the hit object's tag; tags other than Terrain, Player, Enemy
	/// and WorldBounds are treated as walls.
	/// </summary>
	public void EmitImpact(Vector3 point, string tag) {
		string sound = null;
		
		if(tag == "Terrain") {
			EmitImpact(point + terrainImpactOffset, EMIT_TERRAINIMPACT);
			
			// The variant index cycles 0, 1, 2, 0, so three terrain hits in a row play A, then B,
			// then C.
			sound = "p_BulletGroundImpact" + new string[3] { "A", "B", "C" } [impactIndices[EMIT_TERRAINIMPACT]];
			Sounds.PlayClipAtPoint(point, sound, Sounds.VOLUME_GROUNDIMPACT);
				
			impactIndices[EMIT_TERRAINIMPACT] = (impactIndices[EMIT_TERRAINIMPACT] + 1) % 3;
		}
		else if(tag == "Player" || tag == "Enemy") {
			// Blood is raised half a unit and plays no sound, so it does not advance any variant
			// index.
			EmitImpact(point + new Vector3(0, 0.5f, 0), EMIT_BLOODIMPACT);
		}
		else if(tag == "WorldBounds") {
			// Hits on world bounds produce neither particles nor sound.
			return;
		}
		else { // wall	
			EmitImpact(point, EMIT_WALLIMPACT);
			
			sound = "p_BulletWallImpact" + new string[3] { "A", "B", "C" } [impactIndices[EMIT_WALLIMPACT]];
			Sounds.PlayClipAtPoint(point, sound, Sounds.VOLUME_WALLIMPACT);
			
			impactIndices[EMIT_WALLIMPACT] = (impactIndices[EMIT_WALLIMPACT] + 1) % 3;
		}
	}
	
	public void EmitImpact(Vector3 point, int emitType) {
		ParticleEmitter emitter =  particleEmitters[emitType];
		
		// One emitter per type is shared, so each call moves it to the new point before emitting.
		emitter.transform.position = point;
		
		emitter.Emit();
	}
	
	/// <summary>
	/// Looks the shell emitter up by path on each call and emits a single particle at the given
	/// transform's pose.
	/// </summary>
	public void EmitShell(Transform transform) {
		ParticleEmitter emitter = GameObject.Find("/System/ShellEmitter").particleEmitter;
		
		emitter.transform.position = transform.position;
		emitter.transform.rotation = transform.rotation;
		emitter.Emit(1);
	}
	
	/// <summary>
	/// Writes debug lines to a GUIText object, creating it a quarter of the screen in from the
	/// corner if absent.
	/// </summary>
	public static void Log(string @string) {
		var go = GameObject.Find("/DebugText");
		if(!go) {
			go = new GameObject("DebugText", typeof(GUIText));
			go.guiText.pixelOffset = new Vector2(0.25f * Screen.width, 0.25f * Screen.height);
		}
		
		// The first call in a new frame clears the text, so only lines logged during the latest
		// logging frame are shown.
		if(Time.frameCount != lastFrame) {
			lastFrame = Time.frameCount;
			go.guiText.text = string.Empty;
		}
			
		go.guiText.text += @string + "\n";
	}
	
	/// <summary>
	/// The rotation argument is a look direction, turned into a quaternion, not Euler angles.
	/// </summary>
	public void SpawnRocket(Vector3 position, Vector3 rotation) {
		var ro = Quaternion.LookRotation(rotation);
		Instantiate(rocketPrefab, position, ro);
	}
	
	public void SpawnRPGExplosion(Vector3 position, Quaternion rotation) {
		Instantiate(explodeRPG, position, rotation);
	}
	
	public void SpawnEnemyExplosion(Vector3 position, Quaternion rotation) {
		Instantiate(explodeEnemy, position, rotation);
	}
	
	public void SpawnAirraidExplosion(Vector3 position, Quaternion rotation) {
		Instantiate(airraidExplosion, position, rotation);
	}
	
	public void SpawnMinefieldExplosion(Vector3 position, Quaternion rotation) {
		Instantiate(explodeMinefield, position, rotation);
	}
	
	public void CallAirSupport(Transform transform) {
		Instantiate(airsupportPrefab, transform.position, transform.rotation);
	}
	
	/// <summary>
	/// Damages everything whose collider overlaps the sphere, scaled linearly by distance from the
	/// blast centre to the target's transform. Example: maxDistance 10, distance 4 gives factor
	/// 0.4, so an enemy takes (1 - 0.4) × 100 = 60 of a 100 maximum.
	/// </summary>
	public static void ApplySplashDamage(Vector3 position, float maxDistance, float maxDamageToEnemy, float maxDamageToPlayer,
				int damageType) {
		Collider[] colliders = Physics.OverlapSphere(position, maxDistance);

		// cycle through colliders
		foreach(Collider collider in colliders) {
			GameObject target = collider.transform.gameObject;
			
			if(target) {
				float distance = (target.transform.position - position).magnitude;
				float distanceFactor = distance / maxDistance;
				
				if(target.tag == "Enemy") {
					EnemyScript enemyScript = (EnemyScript) target.GetComponent(typeof(EnemyScript));
					
					// ignore already dead enemies
					if(enemyScript.IsAlive()) {
						// apply splash damage from outside
						enemyScript.ApplyDamage(position, (int) ((1-distanceFactor) * maxDamageToEnemy ));
				
						// check how many score points to give the player for the splash damage
						float maxBuckets = 0;
						
						if (damageType == DMG_SPLASH_RPG)
							maxBuckets = playerBucketsRPGMaximum;
						else if (damageType == DMG_SPLASH_RADIO)
							maxBuckets = playerBucketsRadioMaximum;
						else if (damageType == DMG_SPLASH_DYNAMITE)
							maxBuckets = playerBucketsDynamiteMaximum;
						
						// Score falls off with distance in the same way: a maximum of 20 buckets
						// at factor 0.4 gives 12, cut to an int below.
						float buckets = (1-distanceFactor) * maxBuckets;
						
						// IsAlive is checked after the damage was applied, so EXPLODE is scored
						// only when this blast killed the enemy; otherwise the buckets are added
						// with NONE.
						ScoreEvent evt = enemyScript.IsAlive() ? 
							ScoreEvent.NONE : ScoreEvent.EXPLODE;
						
						ScoreSystem.GetInstance().AddEvent(evt, (int) buckets);
					}
				}
				else if(target.tag == "Player") {
					ThirdPersonController playerScript = (ThirdPersonController) target.GetComponent(typeof(ThirdPersonController));
				
					// Dead players are skipped, so no damage is applied after death.
					if (playerScript.IsAlive())
						playerScript.ApplyDamage(
							position, (int) ((1-distanceFactor) * maxDamageToPlayer )
						);
				} else {
					// emit backwards force and send side message
					Vector3 direction = (collider.transform.position - position).normalized;
					// Other objects get the enemy damage scaled by distance, plus the direction
					// away from the blast, through HandleDamage.
					GetInstance().HandleDamage(target, (1-distanceFactor) * maxDamageToEnemy, damageType, direction);
				}
			}
		}
	}
	
	/// <summary>
	/// Acts on targets tagged TownhallDoor, Chicken or Football; any other tag is ignored.
	/// </summary>
	public void HandleDamage(GameObject target, float damage, int type, Vector3 direction) {
		if(target.tag == "TownhallDoor") {
			// Fractional damage is truncated toward zero before it reaches the door or civilian
			// hit points.
			HitDoor((int) damage);
		}
		else if(target.tag == "Chicken"){ 
			// The explosion effect removes itself after 3 seconds; the chicken is removed at once
			// and counted by the score system.
			GameObject explosion = (GameObject) Instantiate(chickenExplodePrefab, target.transform.position, Quaternion.AngleAxis(0, Vector3.up));
			Destroy(explosion, 3.0f);
			Destroy(target);
			ScoreSystem.GetInstance().ChickenKilled();
		}
		else if(target.tag == "Football") {
			Rigidbody body = (Rigidbody) target.GetComponent(typeof(Rigidbody));
			// Force equals rigidbodyDamageForceFactor × −damage × direction, so its sign depends
			// on both the factor and the passed direction.
			body.AddForce(rigidbodyDamageForceFactor * (damage * -1) * direction);
			Sounds.PlayClipAtPoint(target.transform.position, "p_BouncingBall", Sounds.VOLUME_BALLBOUNCE);
		}
	}
	
	/// <summary>
	/// BroadcastMessage also reaches this component, whose OnGameEnded clears the singleton before
	/// the System object is destroyed.
	/// </summary>
	public void Terminate() {
		BroadcastMessage("OnGameEnded");
		Sounds.SetPlayerAudio(null);

		// Clean up
		GameObject system = GameObject.Find("/System");
		Destroy(system);
	}
	
	/// <summary>
	/// Closes an open menu first so the time scale and cursor are restored, stores the total score
	/// for the Score scene, then tears down and loads it.
	/// </summary>
	private void NextScene(bool won) {
		if(menuInstance)
			StopIngameMenu();
		
		Persistent.totalScore = ScoreSystem.GetInstance().ApplyTotalScore(won);
		Terminate();
		Application.LoadLevel("Score");
	}

	private IEnumerator StartWinSequence() {
		yield return new WaitForSeconds(2.56f);
		
		// The main camera is switched off so the win sequence prefab's own view takes over.
		Camera.main.gameObject.active = false;
		
		// Start win sequence
		var winSequenceInstance = (GameObject) Instantiate(this.winSequencePrefab);
		
		// Wait until FPS has left the scene and can press select
		var t = 0.0f;
		var animation = winSequenceInstance.animation;
		
		// Ends when the win animation stops, or after 2.5 seconds of it when the shoot button is
		// pressed.
		while(animation.isPlaying) {
			t += Time.deltaTime;
			if(t > 2.5f && Utils.ShootButtonDown())
				break;
			
			yield return null;
		}

		NextScene(true);
		
		yield break;
	}
	
	private IEnumerator StartLoseSequence() {
		// EndTrigger set timeScale to 0.1 before this ran, and scaled waits shrink with it: 5 ×
		// 0.1 = 0.5 scaled seconds is about 5 real seconds.
		yield return new WaitForSeconds(5f * Time.timeScale);
	
		// wait until button is pressed or time runs out
		for(float t=0; t<5 * Time.timeScale; t += Time.deltaTime) {
			// The skip window uses the same scaling: t adds scaled deltaTime up to 0.5, about 5
			// real seconds, unless shoot is pressed.
			if(Utils.ShootButtonDown())
				break;
			
			yield return null;
		}
		
		// Normal speed is restored before leaving, since the score scene would otherwise run
		// slowed.
		Time.timeScale = 1f;
		
		NextScene(false);
		
		yield break;
	}
	
	/// <summary>
	/// If the visible message already shows this text, its timer is refreshed and null is returned;
	/// otherwise the old message is replaced, a beep plays, and the new script is returned.
	/// </summary>
	public MessageScript ShowMessage(string text, float timer) {
		MessageScript messageScript = null;
		
		if(currentMessage) {
			messageScript = (MessageScript) currentMessage.GetComponent(typeof(MessageScript));
				
			// reset timer if we have the same text and it's still visible
			// some hacks, ugh.
			if(messageScript.GetText() == text) {
				messageScript.SetTimer(timer);
				return null;
			}
		}
		
		if(currentMessage) 
			Destroy(currentMessage);
		
		currentMessage = (GameObject) Instantiate(messagePrefab);

		Sounds.PlayerPlayOneShot("beep-High", Sounds.VOLUME_BEEP_HIGH);

		messageScript = (MessageScript) currentMessage.GetComponent(typeof(MessageScript));
			
		messageScript.SetTimer(timer);
		messageScript.SetText(text);
		
		return messageScript;
	}
	
	private void DisableEnvironmentSounds() {
		// disable environment sound
		var envSound = transform.Find("Environment Sound");
		if(envSound)
			envSound.gameObject.active = false;
	}
	
	public void EndTrigger(bool won) {
		// The static flag makes only the first call count; later wins or losses in the same match
		// are ignored.
		if(endSequenceMode == false) {
			endSequenceMode = true;
			
			var playerController = GetPlayerController();
			playerController.SetControllable(false);
			playerController.SetInvincible(true);
			
			Sounds.PlayerStopIfLooped();
			
			if(currentMessage)
				Destroy(currentMessage);
			
			DisableEnvironmentSounds();
			
			ScoreSystem.GetInstance().ApplyScore();
			
			if(won) { 
				MusicScript.GetInstance().SetMode(MusicMode.WIN, 0.0f);
				FLHUD.GetInstance().SetEndTexture(FLHUD.ET_WIN);
				StartCoroutine(StartWinSequence());
			}
			else {
				// Slow motion for the loss; StartLoseSequence scales its waits to match and resets
				// the speed.
				Time.timeScale = 0.1f;
				MusicScript.GetInstance().SetMode(MusicMode.LOSE, 0.0f);
			
				// The lose screen depends on whether the player is still alive: a dead player gets
				// the player-dead texture, otherwise the civilians-dead one.
				FLHUD.GetInstance().SetEndTexture((!playerController.IsAlive()) ? 
					FLHUD.ET_LOSE_PLAYER_DEAD : FLHUD.ET_LOSE_CIVILIANS_DEAD);
				
				StartCoroutine(StartLoseSequence());
			}
		}
	}
	
	public void StartIngameMenu() {
		// Freezing time pauses gameplay while the menu is open; StopIngameMenu or NextScene undoes
		// it.
		Time.timeScale = 0f;
		GetPlayerController().SetControllable(false);
		menuInstance = (GameObject) Instantiate(ingameMenuPrefab);
	}
	
	public void StopIngameMenu() {
		Persistent.SetLockCursor(true);
		
		Destroy(menuInstance);
		menuInstance = null;
		
		Time.timeScale = 1f;
		
		// Control is handed back only if no end sequence has started, since EndTrigger took it
		// away on purpose.
		if(endSequenceMode == false)
			GetPlayerController().SetControllable(true);
	}
	
	public void OnGameEnded() {
		// Lets Update go idle and lets the next scene's Awake register a new instance without
		// throwing.
		instance = null;
	}
	
	// Accessor function mainly for use in Timer.js
	public float GetCiviliansLeft() {
		return civiliansLeft;
	}
	
	public void RepairTownHallDoor() {
		// Moves back one barricade, never below 0; for example, state 3 becomes 2 and the HUD and
		// door HP follow.
		townHallState = Mathf.Max(townHallState-1, 0);
		FLHUD.GetInstance().SetEntranceState(townHallState);
		
		townhallDoorHP = townhallDoorMaxHitpoints;
	}
	
	private void ExplodeTownHallDoor() {
		// Barricade objects are named by the next state, so state 0 looks for "1"; if none is
		// found, a blood blast appears at the current door position instead.
		var door = GameObject.Find("/LevelData/TownHallDoor/" + (townHallState+1));
		
		if(door) {
			Destroy(door);
			
			// Destroy takes effect at the end of the frame, so the door's position is still
			// readable here.
			SpawnRPGExplosion(door.transform.position, Quaternion.LookRotation(Vector3.forward));
			
			var anim = GameObject.Find("/LevelData/TownHallDoorAnimationFBX");
			
			if (!anim)
				throw new Exception("Exploder lost");
				
			anim.animation.Rewind();
			anim.animation.Play();
			
			// At state 5 the last-barricade message is shown; any other state shows the general
			// barricade-lost message.
			if (townHallState == 5)
				ShowMessage(Language.MESSAGE_LAST_BARRICADE_LOST, 2f);
			else
				ShowMessage(Language.MESSAGE_BARRICADE_LOST, 2f);
		
		} else {
			var targetPos = GetTownhallDoorPosition();
			Instantiate(bloodBlastPrefab, targetPos, Quaternion.LookRotation(Vector3.forward));
		}
		
		FLHUD hud = FLHUD.GetInstance();
		
		if(townHallState == 5) {
			// With every barricade lost, each blast kills exploderCivilianKills civilians, floored
			// at 0; for example, 10 left and 3 killed leaves 7, while 2 left leaves 0 and ends the
			// game below.
			civiliansLeft = Mathf.Max(civiliansLeft - exploderCivilianKills, 0);
			hud.SetCiviliansLeft(civiliansLeft);
		}
		else {
			// Otherwise one more barricade is counted as lost; reaching 5 also stops tent repairs.
			townHallState++;
			hud.SetEntranceState(townHallState);
			
			// disable tent repairs when last door is broken down
			if(townHallState == 5) {
				TentScript tentScript = FLHUD.GetInstance().GetTentScript();
				tentScript.DisableRepairs();
			}
		}
			
		// Checked on both paths, so a civilian count that is already zero also ends the game.
		if (civiliansLeft <= 0)
			EndTrigger(false);
		
		// Resets the door HP so the next barricade, or the next blast cycle, starts full.
		townhallDoorHP = townhallDoorMaxHitpoints;
	}
	
	public void ExploderReachedDoor(Vector3 pos) {
		// blast door open
		Sounds.PlayClipAtPoint( pos, "p_EnemyExplodeInside", Sounds.VOLUME_ENEMY_EXPLODE_INSIDE);
		SpawnEnemyExplosion(pos, Quaternion.LookRotation(Vector3.forward));
		ExplodeTownHallDoor();
	}
	
	public void HitDoor(int damage) {
		if(townHallState == 5) {
			ShowMessage(Language.MESSAGE_CIVILIANS_ATTACKED, 3f);
			townhallCivHP -= damage;
			
			// Carries overflow damage across civilians. With civilianMaxHP 100, civilian HP 30 and
			// damage 250: HP goes to -220, then -120, then -20, then 80, so three civilians are
			// lost; reaching 0 ends the game.
			while(townhallCivHP <= 0) {
				civiliansLeft--;
				townhallCivHP += civilianMaxHP;
				
				if (civiliansLeft <= 0) {
					EndTrigger(false);
					break;
				}
			}
			
			FLHUD.GetInstance().SetCiviliansLeft(civiliansLeft);
		}
		else {
			// While barricades remain, damage goes to the door HP; at 0 or below the door blows,
			// which resets the HP.
			townhallDoorHP -= damage;
			
			if(townhallDoorHP <= 0)
				ExplodeTownHallDoor();
			else
				ShowMessage(Language.MESSAGE_BARRICADE_DMG, 3f);
		}
	}
	
	public Vector3 GetTownhallShootPosition() {
		return townhallDoorShootPos;
	}
	
	public Vector3 GetTownhallDoorPosition() {
		// townHallState stays between 0 and 5 in this code, which matches the six slots filled in
		// Start.
		return townhallDoorPositions[townHallState];
	}
	
	private static void CheckValue(string text, int value) {
		// -1 marks a tuning value the difficulty class never set; both overloads use the same
		// sentinel.
		if(value == -1)
			throw new Exception("Value: " + text + " was not set!");
	}

	private static void CheckValue(string text, float value) {
		if(value == -1)
			throw new Exception("Value: " + text + " was not set!");
	}
	
	public void ValidateDifficultySetting() {
		// Checks every sentinel-initialised static field; the fields with real defaults and
		// endSequenceMode are not checked.
		CheckValue("enemyDamageAK47", enemyDamageAK47);
		CheckValue("enemyDamageRPG", enemyDamageRPG);
		CheckValue("enemyDamagePistol", enemyDamagePistol);
		CheckValue("exploderDynamiteRadius", exploderDynamiteRadius);
		CheckValue("enemyDamageExploderDynamiteHit", enemyDamageExploderDynamiteHit);
		CheckValue("playerDamageExploderDynamiteHit", playerDamageExploderDynamiteHit);
		CheckValue("playerDamagePistolHeadshot", playerDamagePistolHeadshot);
		CheckValue("playerDamagePistol", playerDamagePistol);
		CheckValue("playerDamageFamas", playerDamageFamas);
		CheckValue("playerDamageFamasHeadshot", playerDamageFamasHeadshot);
		CheckValue("playerDamageRPG", playerDamageRPG);
		CheckValue("playerDamageRadio", playerDamageRadio);
		CheckValue("playerDamageMinigun", playerDamageMinigun);
		CheckValue("playerDamageMinigunHeadshot", playerDamageMinigunHeadshot);

		CheckValue("playerBucketsPistolHit", playerBucketsPistolHit);
		CheckValue("playerBucketsPistolHitHeadshot", playerBucketsPistolHitHeadshot);
		CheckValue("playerBucketsFamasHit", playerBucketsFamasHit);
		CheckValue("playerBucketsFamasHitHeadshot", playerBucketsFamasHitHeadshot);
		CheckValue("playerBucketsRPGMaximum", playerBucketsRPGMaximum);
		CheckValue("playerBucketsRadioMaximum", playerBucketsRadioMaximum);
		CheckValue("playerBucketsMinigunHit", playerBucketsMinigunHit);
		CheckValue("playerBucketsMinigunHitHeadshot", playerBucketsMinigunHitHeadshot);
		CheckValue("playerBucketsDynamiteMaximum", playerBucketsDynamiteMaximum);
		
		CheckValue("playerErrorDecreasePerSecond", playerErrorDecreasePerSecond);
		CheckValue("playerPistolErrorPerShot", playerPistolErrorPerShot);
		CheckValue("playerFamasErrorPerShot", playerFamasErrorPerShot);
		CheckValue("playerMinigunErrorPerShot", playerMinigunErrorPerShot);
		CheckValue("rigidbodyDamageForceFactor", rigidbodyDamageForceFactor);
		CheckValue("townhallDoorMaxHitpoints", townhallDoorMaxHitpoints);
		CheckValue("normalErrorBase", normalErrorBase);
		CheckValue("zoomedErrorBase", zoomedErrorBase);
		CheckValue("maxErrorAccum", maxErrorAccum);
		CheckValue("waveWaitTimeFactor", waveWaitTimeFactor);
		CheckValue("regenerateHPPerSecond", regenerateHPPerSecond);
		CheckValue("enemyPlayerMinimumDot", enemyPlayerMinimumDot);
		CheckValue("civilianCount", civilianCount);
		CheckValue("civilianMaxHP", civilianMaxHP);
		CheckValue("exploderCivilianKills", exploderCivilianKills);
	}
}
