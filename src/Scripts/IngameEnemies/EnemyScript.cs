/*
 * Drives one enemy soldier. Awake picks the model node, animator setup and skin textures from the
 * enemy type, and Start, which Unity runs after Awake, builds the weapon from those. Each frame,
 * Update dispatches on the state (follow a path, attack, shoot the door, dying) and then moves the
 * CharacterController. ApplyDamage lowers hit points, swaps the skin texture by damage stage, and
 * on death enters DYING until the animator's dead trigger fires, then fades out and destroys the
 * enemy. Every firing path goes through UpdateFireAt, which turns toward the target, raycasts,
 * then shoots with distance-based spread or reloads, and sets nextShootTimer, which CanFire
 * checks.
 */
using UnityEngine;

public enum EnemyType { AK47, RPG, Exploder };
/// <summary>
/// IsAlive counts only PATHEVAL, ATTACK and SHOOTDOOR as alive, so DYING and DEAD enemies ignore
/// damage and stop moving.
/// </summary>
public enum EnemyState { PATHEVAL=0, ATTACK=1, SHOOTDOOR=2, DYING=3, DEAD=4 };

[RequireComponent(typeof(ThirdPersonPlayerAnimation))]
[System.Serializable]public class EnemyScript : MonoBehaviour
{
    public float maxHP = 100.0f;
    private float hitPoints;
    public int runSpeed = 30;
    public EnemyType enemyType = EnemyType.AK47;
    /// <summary>
    /// Horizontal distance to the player below which UpdatePathEvaluator switches to ATTACK.
    /// </summary>
    public int attackDistance = 0;
    public int attackStopDistance = 10;
    /// <summary>
    /// Besides ending the accuracy ramp, this distance gates path-state firing: only a player
    /// closer than this is checked for alerting and shot at.
    /// </summary>
    public int pathAttackStartDistance = 10;
    /// <summary>
    /// The spread values are radii of the random disc around the hit point. With the defaults, the
    /// spread is 0.4 closer than 5 units and grows linearly to 4 at 10 units.
    /// </summary>
    public int pathAttackStartAccuracy = 4;
    public int pathAttackMaxAccuracyDistance = 5;
    public float pathAttackMaxAccuracyAccuracy = 0.4f;
    public float headShotThreshold = 2.0f;
    /// <summary>
    /// Absolute Time.time before which CanFire is false.
    /// </summary>
    private float nextShootTimer = 0;
    public float extraShootTime = 1.0f;
    public float shootVariation = 1.0f;
    public Mesh headlessMesh;
    public Texture skinDiffuse0;
    public Texture skinDiffuse1;
    public Texture skinDiffuse2;
    public Texture skinDiffuse3;
    /// <summary>
    /// Index into skinDiffuseTextures. 0 is the full-health skin and 3 the most damaged, so
    /// starting at 0 matches full hit points.
    /// </summary>
    private int skinDiffuseIndex = 0;
    private Texture[] skinDiffuseTextures;
    private SkinnedMeshRenderer skinnedMeshRenderer;

    private EnemyState state = EnemyState.PATHEVAL;
    private bool alerted = false;
    private CollisionFlags collisionFlags;
    private Vector2 walkDirection = Vector2.zero;
    private float walkSpeed = 0.0f;
    private PathEvaluator pathEval;
    private ThirdPersonPlayerAnimation animator;
    private Weapon weapon;
    private Transform modelNode;
    /// <summary>
    /// The two points are corners of a local x/y rectangle. A front hit with x between about -0.39
    /// and 0.30 and y between about 1.06 and 1.62 detonates an exploder.
    /// </summary>
    private static Vector2 dynamitePoint1 = new Vector2(0.3030518f, 1.624852f);
    private static Vector2 dynamitePoint2 = new Vector2(0.3946766f * -1, 1.055058f); // right-left inversion
    /// <summary>
    /// Time.time at which the last hit scream ends. Until then, hits play a blood splatter instead,
    /// so screams never overlap.
    /// </summary>
    private float screamTimer = 0;
    /// <summary>
    /// Time.time before which UpdateShootDoor does not recheck whether the player is in view.
    /// </summary>
    private float alertTimer = 0;

    private static string[] enemyScreams = {"EScreamHitA", "EScreamHitB", "EScreamHitC", "EScreamHitD"};
    private static string[] enemyDieScreams = {"EScreamDieA", "EScreamDieB", "EScreamDieC", "EScreamDieD"};
    /// <summary>
    /// Converts radians into 45-degree steps, giving the eight hit directions sent to the HUD.
    /// </summary>
    private static float fourOverPi = 4.0f / Mathf.PI;
    /// <summary>
    /// Raises ray origins 2 units above the transform position, so rays start at body height rather
    /// than at the feet.
    /// </summary>
    private static Vector3 characterOffset = new Vector3(0, 2, 0);
    private static Vector3 aimOffset = new Vector3(0, 2, 0);

    public bool IsAlive()
    {
        var alive = state == EnemyState.PATHEVAL;
        if (!alive) alive = state == EnemyState.ATTACK;
        if (!alive) alive = state == EnemyState.SHOOTDOOR;
        return alive;
    }

    private void PlayHitSound()
    {
        // Only one scream plays at a time. A hit during a scream gets the splatter sound.
        if (Time.time > screamTimer)
        {
            var sound = enemyScreams[Random.Range(0, enemyScreams.Length)];
            Sounds.PlayClipAtPoint(transform.position, sound, Sounds.VOLUME_ENEMY_HIT_SCREAM);
            screamTimer = Time.time + Sounds.GetClipLength(sound);
        }
        else Sounds.PlayClipAtPoint(transform.position, "p_BloodSplatterB", Sounds.VOLUME_ENEMY_HIT_BLOOD);
    }

    private void PlayDieSound()
    {
        Sounds.PlayClipAtPoint(transform.position, enemyDieScreams[Random.Range(0, enemyDieScreams.Length)], Sounds.VOLUME_ENEMY_DIE_SCREAM);
    }

    public void ApplyDamage(Vector3 posWS, int damage)
    {
        // DYING and DEAD enemies ignore further damage, so death runs only once.
        if (!IsAlive()) return;

        // Local space lets the dynamite box and the animator's hit reaction work relative to the
        // model's facing.
        var posLS = transform.InverseTransformPoint(posWS);

        // if an exploder is hit in front on the dynamite area, explode it
        if (enemyType == EnemyType.Exploder &&
            posLS.z > 0 && posLS.x > dynamitePoint2.x && posLS.x < dynamitePoint1.x && posLS.y > dynamitePoint2.y && posLS.y < dynamitePoint1.y)
        {
            // An exploder hit on its dynamite explodes and is destroyed at once. It skips the
            // DYING state and the die sound, and it applies splash damage around itself.
            FLSystem.GetInstance().SpawnEnemyExplosion(transform.position, transform.rotation);
            FLSystem.ApplySplashDamage(
                transform.position,
                FLSystem.exploderDynamiteRadius,
                FLSystem.enemyDamageExploderDynamiteHit,
                FLSystem.playerDamageExploderDynamiteHit,
                FLSystem.DMG_SPLASH_DYNAMITE);
            Destroy(gameObject);
        }
        else
        {
            alerted = true;
            // Hit points can go below zero. ValidateDiffuseTexture clamps its index, so a negative
            // value still picks the most damaged skin.
            hitPoints = (hitPoints - damage);
			ValidateDiffuseTexture();
            if (hitPoints <= 0)
            {
                PlayDieSound();
                state = EnemyState.DYING;
                animator.SetMode(ThirdPersonPlayerAnimation.PRIO_DIE, false);
                weapon.SetShowWeapon(false);
                // Removing the controller makes UpdateMove return early, so the body stays where
                // it fell while the die animation plays.
                Destroy(GetComponent(typeof(CharacterController)));
            }
            else
            {
                PlayHitSound();
				animator.Hit(posLS);
			}
		}
    }

    public bool IsHeadShot(Vector3 posWS)
    {
        // Only a height test in local space. The caller decides whether to follow it with
        // SetHeadshotMode.
        return transform.InverseTransformPoint(posWS).y > headShotThreshold;
    }

    public void SetHeadshotMode()
    {
        // Swaps to the headless mesh. This relies on Awake having found the renderer and checked
        // that headlessMesh is assigned.
        skinnedMeshRenderer.sharedMesh = headlessMesh;
        var headExplodePrefab = FLSystem.GetInstance().headExplodePrefab;
        Sounds.PlayClipAtPoint(transform.position, "p_BloodSplatterC", Sounds.VOLUME_ENEMY_HEADSHOT);
        if (headExplodePrefab)
        {
            var headExplodeInstance = Instantiate(headExplodePrefab, transform.position, transform.rotation);
            // The head explosion effect is removed after 3 seconds.
            Destroy(headExplodeInstance, 3);
        }
    }

    public void FadeOutAndDestroy(Texture texture)
    {
        // The fade uses a new transparent material that keeps the current tint. Any Animation on
        // the renderer's object is played, and the enemy is destroyed after 2 seconds.
        var fadingMaterial = new Material(Shader.Find("Transparent/Diffuse"));
        fadingMaterial.mainTexture = texture;
        fadingMaterial.color = skinnedMeshRenderer.material.color;
        skinnedMeshRenderer.material = fadingMaterial;
        var anim = (Animation)skinnedMeshRenderer.GetComponent(typeof(Animation));        
        if (anim) anim.Play();
        Destroy(gameObject, 2.0f);
    }

    public Transform GetModelNode()
    {
        return modelNode;
    }

    public void Awake()
    {
        // get armatures and weapon names from types
        string armatureName = null;
        string weaponName = null;
        // The enemy type picks the child armature name and the weapon name given to the animator.
        // Start builds the matching weapon object.
        switch (enemyType)
        {
            case EnemyType.AK47:
                armatureName = "EnemyOfficerFBX";
                weaponName = "Famas";
                break;
            case EnemyType.RPG:
                armatureName = "EnemyCommandoFBX";
                weaponName = "RPG";
                break;
            case EnemyType.Exploder:
                armatureName = "EnemyGruntFBX";
                weaponName = "Pistol";
                break;
            default:
                throw new System.Exception("Unknown enemy weapon type");
        }

        // get armature
        modelNode = transform.Find(armatureName);
        // Missing setup fails here in Awake, rather than as null references later in Start or
        // Update.
        if (!modelNode) throw new System.Exception("Couldn't find model: " + armatureName);

        // check for headless mesh
        if (!headlessMesh) throw new System.Exception("Please assign headlessMesh");

        // get animator
        animator = (ThirdPersonPlayerAnimation)GetComponent(typeof(ThirdPersonPlayerAnimation));
        animator.SetWeaponNames(new string[] { weaponName });
        animator.SetAnimationNode(modelNode);
        animator.SetAimRotationTransform(modelNode.Find("PlayerArmature/master/spinebase/spine.top"));
        // Hit points are set from maxHP only here, so changing maxHP after Awake does not heal the
        // enemy.
        hitPoints = maxHP;

        // check skin materials
        if (!skinDiffuse0 || !skinDiffuse1 || !skinDiffuse2 || !skinDiffuse3)
            throw new System.Exception("Please assign all skin diffuse maps");
        // The order is the damage progression: index 0 is used at full health and index 3 near
        // death.
        skinDiffuseTextures = new Texture[4] { skinDiffuse0, skinDiffuse1, skinDiffuse2, skinDiffuse3 };
        // Takes the first SkinnedMeshRenderer in the hierarchy. Texture swaps, the headless mesh
        // and the fade all act on this renderer.
        skinnedMeshRenderer = (SkinnedMeshRenderer)GetComponentInChildren(typeof(SkinnedMeshRenderer));
    }

    public void ValidateDiffuseTexture()
    {
        // With maxHP 100: at 100 HP, (399)/100 truncates to 3, giving skin 0. At 75 HP, 2.99
        // truncates to 2, giving skin 1. At 50 HP, 1.99 gives skin 2. At 25 HP or less, the result
        // is 0 or negative, giving skin 3. The -1 moves each exact quarter into the more damaged
        // band.
        int index = (int)((4 * hitPoints - 1) / maxHP);
        index = Mathf.Clamp(3 - index, 0, 3);
        if (index != skinDiffuseIndex)
        {
            // Accessing .material gives this renderer its own material instance, so other enemies
            // sharing the material keep their skin. The texture is only set when the stage
            // changes.
            skinnedMeshRenderer.material.mainTexture = skinDiffuseTextures[index];            
            skinDiffuseIndex = index;
        }
    }

    public void Start()
    {
        var flsystem = FLSystem.GetInstance();
        
        // if the enemy system is enabled, go into attack mode
        if (flsystem.overrideAttackMode) state = EnemyState.ATTACK;

        // slow down the hunters from turbo
        if (flsystem.hyperSpeedMode) runSpeed = (int)flsystem.hyperSpeedModeSpeed;

        // set ready walking
        SetWalkSpeed(1.0f);

        // create weapons
        switch (enemyType)
        {
            // Ammo and max ammo are 0 and only the clip is filled, so each weapon fires from its
            // clip and reloads it. The RPG's 9000-round clip means it effectively never reloads.
            case EnemyType.AK47:
                weapon = new AutomaticWeapon(
                    "AK47", true, 0.16f, 0.8f, // fire time, reload time
                    0, 0, 30, 30, FLSystem.enemyDamageAK47, // ammo, max ammo, clip ammo, clip size, damage
                    0, 0, 0, 0); // headshot damage, buckets, headshot buckets, error per shot
                break;
            case EnemyType.RPG:
                weapon = new Weapon(
                    "RPG", true, 1, 2, // fire time, reload time
                    0, 0, 9000, 9000, FLSystem.enemyDamageRPG, // ammo, max ammo, clip ammo, clip size, damage
                    0, 0, 0, 0); // headshot damage, buckets, headshot buckets, error per shot
                break;
            case EnemyType.Exploder:
                weapon = new Weapon(
                    "Pistol", true, 0.5f, 0.8f, // fire time, reload time
                    0, 0, 8, 8, FLSystem.enemyDamagePistol, // ammo, max ammo, clip ammo, clip size, damage
                    0, 0, 0, 0); // headshot damage, buckets, headshot buckets, error per shot
                break;
            default:
                throw new System.Exception("Unknown enemy weapon type");
        }

        // get root to assign transforms
        Transform armatureRoot = modelNode.Find("PlayerArmature");
        // InitTransforms needs modelNode from Awake, which is why the weapon is built in Start.
        weapon.InitTransforms(transform, armatureRoot);

        // Renames the AK47 weapon to match the weapon name passed to the animator in Awake.
        if (enemyType == EnemyType.AK47)
            weapon.name = "Famas";

        // show weapon
        weapon.SetShowWeapon(true);
        animator.SetCurrentWeapon(weapon);

        // ignore collision with closed door
        Collider townhallDoor = GameObject.FindWithTag("TownhallDoor").collider;
        if (!townhallDoor) throw new System.Exception("Door collider not found!");
        CharacterController characterController = (CharacterController)GetComponent(typeof(CharacterController));
        // Enemies walk through the closed town hall door. Raycasts still hit it, so UpdateFireAt
        // can still target and damage it.
        Physics.IgnoreCollision(characterController, townhallDoor, true);
    }

    public bool CanFire()
    {
        return nextShootTimer < Time.time;
    }

    public bool UpdateFireAt(Vector3 target)
    {
        Vector3 pos = transform.position;
        Vector3 toTarget = target - pos;
        Vector3 toTargetNormalized = toTarget.normalized;
        Vector3 toTargetAlignedWalkingPlane = new Vector3(toTarget.x, 0, toTarget.z);
        // Turns halfway toward the target on each call. The target direction is flattened, so the
        // body only yaws; pitch goes to the aim rotation instead.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toTargetAlignedWalkingPlane), 0.5f);
        SetAim(toTargetNormalized);
        // Turning, aiming and walking toward the target happen on every call, even when the shot
        // timer blocks firing.
        SetWalkVector(new Vector2(toTargetNormalized.x, toTargetNormalized.z));

        // check next shoot timer
        if (!CanFire()) return false;

        // get distance
        float distance = toTargetAlignedWalkingPlane.magnitude;

        // get accuracy
        float accuracy;
        // Example with the defaults: at 7.5 units, t = (7.5-5)/(10-5) = 0.5, and the lerp from 0.4
        // to 4 gives a spread of 2.2. Mathf.Lerp clamps t, so beyond 10 units the spread stays 4.
        if (distance < pathAttackMaxAccuracyDistance)
            accuracy = pathAttackMaxAccuracyAccuracy;
        else accuracy = Mathf.Lerp(pathAttackMaxAccuracyAccuracy, pathAttackStartAccuracy,
            (distance - pathAttackMaxAccuracyDistance) / (pathAttackStartDistance - pathAttackMaxAccuracyDistance));

        // raycast to target
        RaycastHit hit = new RaycastHit();
        // The extra 0.5 lets the ray reach the target itself. A shot counts only if the first
        // collider hit is tagged Player or TownhallDoor; any other blocker makes the call return
        // false.
        if (Physics.Raycast(pos + characterOffset, toTarget, out hit, toTarget.magnitude + 0.5f))
        {
            if (hit.collider.tag == "Player" || hit.collider.tag == "TownhallDoor")
            {
                if (weapon.CanShoot())
                {
                    weapon.Shoot();
                    animator.Shoot();
                    // Example for the AK47: 0.16 + 1 + up to 1 random gives the next shot 1.16 to
                    // 2.16 seconds later.
                    nextShootTimer = Time.time + weapon.GetFireTime() + extraShootTime + (Random.value * shootVariation);

                    // hit a random position a little bit away
                    var right = Vector3.Cross(hit.normal, Vector3.up);
                    var up = Vector3.Cross(right, hit.normal);
                    var circle = accuracy * Random.insideUnitCircle;
                    var dest = right * circle.x + up * circle.y;
                    var actualTarget = hit.point + dest;
                    if (weapon.name == "RPG") actualTarget.y -= 1.7f; // fix starting shot angle for rpg
                    
                    Vector3 nozzlePos = weapon.nozzleNode.position;
                    
                    if (weapon.name == "RPG")
                    {
                        // The rocket starts a quarter of the way from the nozzle toward the
                        // target. Its direction vector is passed unnormalized.
                        var rocketDir = (actualTarget - nozzlePos);
                        nozzlePos += rocketDir * 0.25f;
                        FLSystem.GetInstance().SpawnRocket(nozzlePos, rocketDir);
                    }
                    else
                    {
                        RaycastHit tracerHit = new RaycastHit();
                        var dir = actualTarget - nozzlePos;
                        // A second ray from the nozzle decides what the bullet actually hits. With
                        // the spread, this may be something other than what the first ray found.
                        if (Physics.Raycast(nozzlePos, dir, out tracerHit, Mathf.Infinity))
                        {
                            FLSystem.GetInstance().EmitImpact(tracerHit.point, tracerHit.collider.tag);

                            if (tracerHit.collider.tag == "Player")
                            {
                                var playerController = FLSystem.GetInstance().GetPlayerController();
                                playerController.ApplyDamage(tracerHit.point, weapon.GetBulletDamage());
                                var enemyLocalPos = playerController.transform.InverseTransformPoint(transform.position);
                                enemyLocalPos.y = 0;
                                enemyLocalPos = enemyLocalPos.normalized;
                                // The enemy's direction in the player's frame, in 45-degree steps
                                // counted clockwise from front. In front gives atan2 = π/2, so 2 -
                                // 2 = 0. On the right gives 2. Behind gives 4. On the left gives 2
                                // - 4 = -2, wrapped below to 6.
                                int hitDirection = 2 - Mathf.RoundToInt(fourOverPi * Mathf.Atan2(enemyLocalPos.z, enemyLocalPos.x));
                                if (hitDirection < 0) hitDirection += 8;
                                FLHUD.GetInstance().EnableHit(hitDirection);
                            }
                            else if (tracerHit.collider.tag == "TownhallDoor")
                                FLSystem.GetInstance().HitDoor(weapon.GetBulletDamage());
                        }
                    }

                    // play sound
                    var enemyPos = transform.position;
                    // Sound names are built from the weapon name. The volume arrays are indexed by
                    // the enemy type's enum value, 0 to 2.
                    Sounds.PlayClipAtPoint(enemyPos, "p_" + weapon.GetName() + "Blast", Sounds.VOLUME_ENEMY_BLAST[(int)enemyType]);

                }
                else if (weapon.CanReload())
                {
                    animator.Reload();
                    weapon.Reload();

                    // play reload sound
                    var enemyPos = transform.position;
                    Sounds.PlayClipAtPoint(enemyPos, "p_" + weapon.GetName() + "Reload", Sounds.VOLUME_ENEMY_RELOAD[(int)enemyType]);

                    nextShootTimer = Time.time + weapon.GetReloadTime() + extraShootTime + (Random.value * shootVariation);
                }
                else throw new System.Exception("Invalid state for: " + weapon.name);

                // shot performed
                return true;
            }
        }

        // shot not performed
        return false;
    }

    private void SetAim(Vector3 vec)
    {
        // Sends the negated pitch of the aim direction to the animator.
        var eulerAngle = -Quaternion.LookRotation(vec).eulerAngles.x;
        animator.SetAimRotation(eulerAngle);
    }

    public void UpdateAlertMode()
    {
        var forward = transform.forward;
        forward = new Vector3(forward.x, 0, forward.z);
        var toPlayer = FLSystem.GetInstance().GetPlayerPosition() - transform.position;
        var toPlayerFlat = new Vector3(toPlayer.x, 0, toPlayer.z);
        // Both vectors are flattened, so only horizontal facing matters. The enemy becomes alert
        // when the player is inside the view cone set by enemyPlayerMinimumDot. This method never
        // clears the alert.
        var dot = Vector3.Dot(forward.normalized, toPlayerFlat.normalized);
        if (dot > FLSystem.enemyPlayerMinimumDot) alerted = true;
    }

    public void UpdatePathEvaluator()
    {
        // Nothing happens in this state until CreatePathEvaluator has been called.
        if (pathEval != null)
        {
            var player = FLSystem.GetInstance().GetPlayer();
            if (player)
            {
                // get horizontal distance
                float distance = Utils.GetHorizontalDistance(player.transform, transform);

                // check attack distance
                if (distance < attackDistance)
                {
                    // Switching to ATTACK skips this frame's path update, and the path is not
                    // resumed later.
                    state = EnemyState.ATTACK;
                    return;
                }
                if (distance < pathAttackStartDistance)
                {
                    // Inside the start distance, the first frames only check whether the player is
                    // seen. Once alerted, the enemy fires while it keeps following the path.
                    // Moving out of range clears the alert.
                    if (!alerted) UpdateAlertMode();
                    else UpdateFireAt(player.transform.position);
                }
                else alerted = false;
            }
            // The path is advanced even when no player object exists.
            pathEval.Update();

            // display go message
            if (enemyType == EnemyType.Exploder)
            {
                var flsystem = FLSystem.GetInstance();
                var distance = Utils.GetHorizontalDistance(transform.position, flsystem.GetTownhallDoorPosition());
                // The message is requested on every frame the exploder is within the approach
                // radius of the door.
                if (distance < FLSystem.exploderApproachTownhallRadius)
                    flsystem.ShowMessage(Language.MESSAGE_NME_APPROACHING, 3);
            }
        }
    }

    public void UpdateAttackState()
    {
        Vector3 rayCastPos = transform.position + aimOffset;
        Vector3 toPlayer = FLSystem.GetInstance().GetPlayerPosition() + aimOffset;
        Vector3 dir = toPlayer - rayCastPos;
        float length = dir.magnitude + 0.5f;
        RaycastHit hit = new RaycastHit();
        // The ray runs from chest height to the player's chest height. The stop distance is
        // measured to whatever it hits first, which may be an obstacle. If nothing is hit, walking
        // and firing are left unchanged this frame.
        if (Physics.Raycast(rayCastPos, dir, out hit, length))
        {
            // walk
            if (hit.distance < attackStopDistance) SetWalkSpeed(0);
            else SetWalkSpeed(1);

            // shoot
            UpdateFireAt(FLSystem.GetInstance().GetPlayerPosition());
        }
    }

    public void UpdateShootDoor()
    {
        // While not alerted, the player is looked for only after alertTimer has passed.
        if (!alerted && alertTimer < Time.time) UpdateAlertMode();
        var flsystem = FLSystem.GetInstance();
        if (alerted)
        {
            var playerPos = flsystem.GetPlayerPosition();
            if (CanFire())
            {
                // could not fire, start alert timeout
                if (!UpdateFireAt(playerPos))
                {
                    alerted = false;
                    alertTimer = Time.time + 0.5f;
                }
            }
            else UpdateFireAt(playerPos);
        }
        else UpdateFireAt(flsystem.GetTownhallShootPosition());
    }

    public void UpdateMove()
    {
        // get gravity
        var fallSpeed = 0.0f;
        // The fall speed is gravity used directly as a velocity, not accumulated. Grounding comes
        // from the previous Move call's flags, so the first frame counts as airborne.
        if (!IsGrounded())
            fallSpeed += Physics.gravity.y;

        // if we are dead, stop here.
        var characterController = (CharacterController)GetComponent(typeof(CharacterController));
        // Dead enemies and enemies whose controller was removed in ApplyDamage or Vanish stop
        // here.
        if (!IsAlive() || !characterController) return;

        // walk
        var direction = new Vector3(walkDirection.x, 0, walkDirection.y);
        // Speed is the direction times the 0–1 walk speed times runSpeed. Move scales it by
        // deltaTime so it does not depend on frame rate.
        Vector3 speed = direction * walkSpeed * runSpeed;
        speed.y += fallSpeed;
        collisionFlags = characterController.Move(speed * Time.deltaTime);
        Quaternion targetRotation = Quaternion.FromToRotation(Vector3.forward, direction);
        // A slow turn toward the walk direction. UpdateFireAt's faster slerp dominates while the
        // enemy is firing.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 0.05f);
    }

    public void Explode()
    {
        FLSystem.GetInstance().ExploderReachedDoor(transform.position);
        // Marked DEAD before destruction, so IsAlive is false for anything that checks this object
        // during the rest of the frame.
        state = EnemyState.DEAD;
        Destroy(gameObject);
    }

    public void Vanish()
    {
        weapon.SetShowWeapon(false);
        Destroy(GetComponent(typeof(CharacterController)));
        // Fades with the current damage-stage texture, unlike a normal death, which uses the most
        // damaged skin.
        FadeOutAndDestroy(skinnedMeshRenderer.material.mainTexture);
    }

    public void Update()
    {
        // Enemies do nothing while no FLSystem instance exists.
        if (!FLSystem.GetInstance()) return;

        // disable enemies on end sequence
        if (FLSystem.endSequenceMode)
        {
            // During the end sequence, states and movement are frozen and only the walk animation
            // speed is zeroed.
            SetWalkSpeed(0);
        }
        else
        {
            if (state == EnemyState.PATHEVAL) UpdatePathEvaluator();
            else if (state == EnemyState.ATTACK) UpdateAttackState();
            else if (state == EnemyState.SHOOTDOOR) UpdateShootDoor();
            else if (state == EnemyState.DYING)
            {
                // DYING lasts until the animator reports its dead trigger. Then the state becomes
                // DEAD, so the fade starts only once.
                if (animator.IsDeadTriggerSet())
                {
                    state = EnemyState.DEAD;
                    FadeOutAndDestroy(skinDiffuse3);
                }
            }
            // Runs for every state, but UpdateMove itself returns early unless the enemy is alive.
            UpdateMove();
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.DrawRay(transform.position, walkDirection);
    }

    public void SetWalkVector(Vector2 dir)
    {
        // Stores the world-space direction for movement. The animator gets the same direction in
        // local space, to choose strafe and forward blends.
        Vector3 localMove = transform.InverseTransformDirection(new Vector3(dir.x, 0, dir.y));
        animator.SetLocalDirection(new Vector2(localMove.x, localMove.z));
        walkDirection = dir;
    }

    public void SetWalkSpeed(float speed)
    {
        animator.SetSpeed(speed);
        walkSpeed = speed;
    }

    public bool IsGrounded()
    {
        return (collisionFlags & CollisionFlags.Below) != 0;
    }

    public PathEvaluator CreatePathEvaluator(WavePath wavePathScript)
    {
        // Each call replaces the previous evaluator. PATHEVAL behaviour depends on this having
        // been called.
        pathEval = new PathEvaluator(gameObject, this, wavePathScript);
        return pathEval;
    }

    public int GetHP()
    {
        // Truncates toward zero, so fractional or negative hit points are reported as integers.
        return (int)hitPoints;
    }

    public int GetMaxHP()
    {
        return (int)maxHP;
    }

    public void SetShootDoorMode()
    {
        state = EnemyState.SHOOTDOOR;
        // Clearing the alert makes the enemy target the door first, until UpdateAlertMode spots
        // the player.
        alerted = false;
    }

    public string GetInfo()
    {
        // Debug summary of type, hit points, alert and fire flags, state and walk values, plus
        // path or shot-timer details depending on the state.
        return enemyType + ": " + hitPoints + "/" + maxHP + "|A" + (alerted ? 1 : 0) + "|F" + (CanFire() ? 1 : 0) + "|" + state +
            "W: " + walkSpeed + '|' + runSpeed +
            (state == EnemyState.PATHEVAL ? " patheval: " + (pathEval == null ? "null" : pathEval.GetInfo()) :
                (state == EnemyState.ATTACK ? " nextShot: " + nextShootTimer + "T: " + Time.time : (state == EnemyState.SHOOTDOOR ? " nextShot: " + nextShootTimer + "T: " + Time.time : "")));
    }
}
