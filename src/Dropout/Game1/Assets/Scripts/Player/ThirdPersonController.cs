/*
 * Runs a player character each frame: mouse look, walking, jumping and gravity, camera zoom,
 * weapon fire and hit handling, health regeneration, damage and pickups. Update regenerates health
 * and swaps the skin texture for the health band. When the player is controllable it runs
 * rotation, movement direction, zoom and weapons in that order. It then applies jump and gravity
 * and passes the summed velocity to CharacterController.Move, whose collision flags drive
 * IsGrounded on the next frame. The spread value errorAccum is shared by GetTarget, the crosshair
 * and weapon switching, and Awake must find the camera, animation and weapon components or it
 * throws.
 */
using System;
using UnityEngine;

/// <summary>
/// RequireComponent guarantees the CharacterController that Update fetches and moves without a null
/// check.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Third Person Player/Third Person Controller")]

public class ThirdPersonController : MonoBehaviour
{
    // Editor fields
    public float normalRunSpeed = 10;
    /// <summary>
    /// Run speeds are scaled by the input magnitude factor in UpdateSmoothedMovementDirection; the
    /// zoomed one applies while zoomedCamera is set.
    /// </summary>
    public float zoomedRunSpeed = 5;
    /// <summary>
    /// Raw "Mouse X" value that must be exceeded before a grounded, nearly still player plays a
    /// turn-in-place animation.
    /// </summary>
    public float stepOnRotationMargin = 0.4f;

    public float maxHP = 100;
    /// <summary>
    /// Starts at maxHP in Awake, regenerates in Update, never drops below zero, and selects the
    /// skin texture band.
    /// </summary>
    float hitPoints;

    // Player jumping
    float lastJumpTimer = 0.0f;
    /// <summary>
    /// After a jump, lastJumpTimer is set to Time.time plus this, and no new jump starts until it
    /// has passed.
    /// </summary>
    public float jumpTimeout = 0.5f;
    /// <summary>
    /// Negative because falling speed is negative; landing while worldSpeed.y is below this plays
    /// the hard-landing animation.
    /// </summary>
    public float landVelocityThreshold = -5;

    /// <summary>
    /// Closer level hits than this place the radio marker on the ground this far ahead instead of
    /// at the hit point.
    /// </summary>
    public float radioIndicatorMinimumDistance = 15;

    // Player mouse sensitivity
    public Vector2 mouseSensitivity = new Vector2(6, 6);    // invert negative values here
    /// <summary>
    /// Multiplies the settings sensitivity instead of mouseSensitivity while the camera is zoomed.
    /// </summary>
    public Vector2 zoomedMouseSensitivity = new Vector2(3, 3);

    // Player mouse range
    public float mouseMinimumY = -20;
    /// <summary>
    /// Pitch limits in degrees for cameraRotationY.
    /// </summary>
    public float mouseMaximumY = 20;

    // Diffuse texture
    public Texture skinDiffuse0;
    public Texture skinDiffuse1;
    public Texture skinDiffuse2;
    public Texture skinDiffuse3;


    // Animation
    int skinDiffuseIndex = 0;
    /// <summary>
    /// Ordered from full health (index 0) to lowest health (index 3); filled in Awake from the four
    /// skin fields.
    /// </summary>
    Texture[] skinDiffuseTextures;
    SkinnedMeshRenderer skinnedMeshRenderer;
    /// <summary>
    /// One clip is picked at random per scream in PlayHitSound.
    /// </summary>
    static string[] playerScreams = new string[] { "PScreamHitA", "PScreamHitB", "PScreamHitC", "PScreamHitD" };
    
    
    
    /// <summary>
    /// Extra spread added per shot, capped at FLSystem.maxErrorAccum, decayed every frame and reset
    /// to zero on weapon change.
    /// </summary>
    float		errorAccum = 0;

	Vector3 moveDirection = Vector3.zero;
	/// <summary>
	/// Only y is written, by jumping and gravity; it is added to the horizontal move velocity in
	/// Update.
	/// </summary>
	Vector3 worldSpeed = Vector3.zero;
	float moveSpeed = 0;
	/// <summary>
	/// Result of the last controller.Move; IsGrounded reads it, so grounding lags one frame behind
	/// movement.
	/// </summary>
	CollisionFlags collisionFlags;
	bool jumping = false;
	bool isControllable = true;
	/// <summary>
	/// While set, ApplyDamage returns at once, so no damage, sound or death happens.
	/// </summary>
	bool isInvincible = false;

	ThirdPersonPlayerAnimation animator;
    PlayerWeaponSystem weaponSystem;
    
    
    // The camera script
    bool zoomedCamera = false;
    Camera playerCamera;
	/// <summary>
	/// Accumulated camera pitch, kept within mouseMinimumY..mouseMaximumY and passed on to the aim
	/// animation.
	/// </summary>
	float cameraRotationY = 0;

	/// <summary>
	/// Scales the camera pitch before it goes to the animator as the upper-body aim rotation.
	/// </summary>
	public float aimRotationFactor = 1;
    /// <summary>
    /// Camera local offsets; SetZoomedCamera picks one by zoom state and whether the RPG is held.
    /// </summary>
    public Vector3 cameraZoomPosition = new Vector3(1.2f, 2.3f, -1.8f);
    public Vector3 cameraRPGZoomPosition = new Vector3(1.2f, 2.3f, -1.8f);
    public Vector3 cameraNormalPosition = new Vector3(1.5f, 3.0f, -7.0f);
    public Vector3 cameraRPGNormalPosition = new Vector3(1.5f, 3.0f, -7.0f);

    /// <summary>
    /// Time before which a new scream would overlap the previous one.
    /// </summary>
    float screamTimer = 0;

    /// <summary>
    /// Throws if the main camera, animation script, weapon system or any skin texture is missing,
    /// so later code uses these without checks.
    /// </summary>
    public void Awake()
    {
        GameObject cameraObj = GameObject.FindWithTag("MainCamera");
        if(!cameraObj || !cameraObj.camera)
            throw new Exception("Couldn't find MainCamera");
        playerCamera = cameraObj.camera;
        
        animator = (ThirdPersonPlayerAnimation)GetComponent(typeof(ThirdPersonPlayerAnimation));
        if(!animator)
            throw new Exception("Couldn't find ThirdPersonPlayerAnimation script");
        
        weaponSystem = (PlayerWeaponSystem)GetComponent(typeof(PlayerWeaponSystem));
        if(!weaponSystem)
            throw new Exception("Couldn't find PlayerWeaponSystem script");

        if(!skinDiffuse0 || !skinDiffuse1 || !skinDiffuse2 || !skinDiffuse3)
            throw new Exception("Please assign all skin diffuse maps");
        skinDiffuseTextures = new Texture[] { skinDiffuse0, skinDiffuse1, skinDiffuse2, skinDiffuse3 };

        animator.SetWeaponNames( PlayerWeaponSystem.weaponNames );
        // These hierarchy paths must exist under the player; Transform.Find returns null
        // otherwise.
        animator.SetAnimationNode( transform.Find("PlayerCharacterFBX") );
        animator.SetAimRotationTransform( transform.Find("PlayerCharacterFBX/PlayerArmature/master/spinebase/spine.top") );
        skinnedMeshRenderer = (SkinnedMeshRenderer)GetComponentInChildren(typeof(SkinnedMeshRenderer));

        hitPoints = maxHP;
    }

    /// <summary>
    /// Runs after every Awake, so the animator and HUD can be synced to the current weapon here.
    /// </summary>
    public void Start()
    {
        if(rigidbody)
            rigidbody.freezeRotation = true;

        animator.SetCurrentWeapon( weaponSystem.GetCurrentWeapon() );
        FLHUD.GetInstance().SetWeapon( weaponSystem.GetCurrentWeaponIndex(), weaponSystem.GetCurrentWeapon() );
		// Gives the first frame a forward direction before any input is read.
		moveDirection = transform.TransformDirection(Vector3.forward);

        if(FLSystem.GetInstance().playerInvincibleMode )
            SetInvincible( true );

        // Places the camera at the normal, unzoomed offset for the current weapon.
        SetZoomedCamera( false );
    }

    public void SetShowPlayer( bool toggle )
    {
        Utils.setRender( transform, toggle );
    }

    /// <summary>
    /// Casts from the camera along its view with random spread and returns the hit; distance -1
    /// means nothing was hit, and callers test distance &gt;= 0.
    /// </summary>
    public RaycastHit GetTarget()
    {
        // Calculate our ray position and direction.
        Vector3 rayPosition = playerCamera.transform.position;
        Vector3 rayDirection = playerCamera.transform.forward;

        // Construct a default result. In case we don't actually hit anything
        // we can indicate this by setting the distance to -1.
        RaycastHit hitResult = new RaycastHit();
        hitResult.distance = -1;

        // Correct our ray direction based upon the bullet spread.
        rayDirection += UnityEngine.Random.insideUnitSphere * (GetErrorBase() + errorAccum);

        // The layer mask is used for masking subsets of layers from picking.
        // We mask out layer 11, which is reserved for the player gun.
        int layerMask = (1 << 11);
        // Inverting the single bit selects every layer except 11.
        layerMask = ~layerMask;

        // Issue the actual raycast.
        if(!Physics.Raycast(rayPosition, rayDirection, out hitResult, Mathf.Infinity, layerMask))
            hitResult.distance = -1;

        return hitResult;
    }

    /// <summary>
    /// Selecting the weapon already held returns it without replaying the equip sound or resetting
    /// spread.
    /// </summary>
    public Weapon SwitchToWeapon(int index)
    {
        if(weaponSystem.GetCurrentWeaponIndex() == index)
            return weaponSystem.GetCurrentWeapon();

        Weapon weapon = weaponSystem.SelectWeapon(index);
        UpdateWeaponSelection();

        return weapon;
    }

    /// <summary>
    /// upDown is the wheel direction; a weapon left empty has its collected flag cleared before the
    /// system steps to the next one.
    /// </summary>
    void SwitchWeapon( int upDown )
    {
        Weapon oldWeapon = weaponSystem.GetCurrentWeapon();
        if(oldWeapon.IsEmpty())
            oldWeapon.collected = false;

        weaponSystem.SelectNextWeapon( upDown );
        UpdateWeaponSelection();
    }

    /// <summary>
    /// Shared by both switch paths; it re-runs SetZoomedCamera because the camera offset depends on
    /// whether the RPG is held.
    /// </summary>
    void UpdateWeaponSelection()
    {
        // Reset accumulated error when switching weapon
        errorAccum = 0;

        Weapon weapon = weaponSystem.GetCurrentWeapon();
        // Sound names are the weapon name plus a suffix; volume tables are indexed by weapon
        // index.
        Sounds.PlayerPlay( weapon.GetName() + "Equip", Sounds.VOLUME_EQUIP_WEAPON[weaponSystem.GetCurrentWeaponIndex()] );
        animator.SetCurrentWeapon( weapon );

        FLHUD hud = FLHUD.GetInstance();
        hud.SetWeapon( weaponSystem.GetCurrentWeaponIndex(), weapon );

        SetZoomedCamera( zoomedCamera );
    }

    /// <summary>
    /// Runs once per controllable frame: wheel switching, radio marker placement, crosshair size,
    /// spread decay, then whatever the weapon's own Update reports.
    /// </summary>
    public void UpdateWeapons()
    {
        FLSystem system = FLSystem.GetInstance();
        if(!system)
            return;

        int upDown = Utils.SwitchWeaponWheel();
        // Switching is ignored until Weapon.nextState has passed.
        if(upDown != 0 && Weapon.nextState < Time.time)
            SwitchWeapon( upDown );

        // Check radio target
        Radio radio = null;
        Weapon weapon = weaponSystem.GetCurrentWeapon();
        int weaponIndex = weaponSystem.GetCurrentWeaponIndex();
        // With the radio, a ray from the camera against layer 8 only places the target marker. If
        // the hit is nearer than the minimum, a point that far along the view is lifted to y 1000
        // and dropped onto the level. For example, a wall 8 units away with a minimum of 15 puts
        // the marker on the ground 15 units ahead. With no hit, the marker keeps its last pose.
        if(weaponIndex == Weapons.RADIO)
        {
            radio = (Radio)weapon;
            RaycastHit hit = new RaycastHit();
            int layerMask = (1 << 8); // level only
            if(Physics.Raycast( playerCamera.transform.position, playerCamera.transform.forward, out hit, Mathf.Infinity, layerMask ))
            {
                if(hit.distance > radioIndicatorMinimumDistance)
                {
                    radio.radioTarget.position = hit.point;
                    radio.radioTarget.rotation = Quaternion.LookRotation( playerCamera.transform.position - hit.point  );
                }
                else
                {
			        Vector3 to = playerCamera.transform.position + radioIndicatorMinimumDistance * playerCamera.transform.forward.normalized;
			        to.y = 1000;
				
                    RaycastHit vertical = new RaycastHit();
                    if(Physics.Raycast( to, new Vector3( 0, -1, 0 ), out vertical, Mathf.Infinity, layerMask ))
                    {
                        radio.radioTarget.position = vertical.point;
                        radio.radioTarget.rotation = Quaternion.LookRotation( playerCamera.transform.position - vertical.point );
                    }
				}
            }
        }

        // A value of 1 means normal base plus maximum accumulation; for example, base 0.02 and
        // accum 0.04 with max 0.08 gives 0.06 / 0.1 = 0.6.
        float accuracy = (GetErrorBase() + errorAccum) / (FLSystem.maxErrorAccum + FLSystem.normalErrorBase);
        FLHUD.GetInstance().SetCrossHairFactor( accuracy );
        // Decays at a fixed rate per second and stops at zero.
        errorAccum = Mathf.Max( 0, errorAccum - FLSystem.playerErrorDecreasePerSecond * Time.deltaTime );

        WeaponState weaponState = weapon.Update();
        if(weaponState == WeaponState.SHOOT)
        {
            RaycastHit hitInfo = GetTarget();

            animator.Shoot();
            // Each shot adds the weapon's errorPerShot, up to the cap.
            errorAccum = Mathf.Min( FLSystem.maxErrorAccum, errorAccum + weapon.errorPerShot );
            if(weaponIndex == Weapons.MINIGUN)
            {
                Sounds.PlayerPlayLooped( "MinigunShoot", Sounds.VOLUME_BLAST_WEAPON[weaponIndex] );
            }
            else if(weaponIndex == Weapons.FAMAS)
            {
                // The integer overload excludes the upper bound, so the clip number is 1 through
                // 6.
                int num = UnityEngine.Random.Range( 1, 7 );
                Sounds.PlayerPlay( "FamasBlast0" + num, Sounds.VOLUME_BLAST_WEAPON[weaponIndex] );
            }
            else if(weaponIndex == Weapons.RADIO)
            {
                radio = (Radio)weapon;
                Sounds.PlayerPlay( "RadioBlast", Sounds.VOLUME_BLAST_WEAPON[weaponIndex] );
                radio.radioTarget.animation.Play();
            }
            else
            {
                Sounds.PlayerPlay( weapon.GetName() + "Blast", Sounds.VOLUME_BLAST_WEAPON[weaponIndex] );
            }

            Transform emitter = weapon.emitterNode;
            if(emitter)
                FLSystem.GetInstance().EmitShell( emitter );

            // The rocket leaves the nozzle toward the aimed hit point, or along the camera forward
            // when nothing was hit.
            if(weaponIndex == Weapons.RPG)
            {
                Vector3 offset = weaponSystem.GetCurrentWeapon().nozzleNode.position;
                Vector3 dir = Vector3.zero;
                if(hitInfo.distance >= 0)
                    dir = hitInfo.point - offset;
                else
                    dir = playerCamera.transform.forward;
                FLSystem.GetInstance().SpawnRocket( offset, dir );
            }
            else if(weaponIndex == Weapons.RADIO)
            {
                radio = (Radio)weapon;
                FLSystem.GetInstance().CallAirSupport( radio.radioTarget );

            }
            else if(hitInfo.distance >= 0)
            {
                FLSystem.GetInstance().EmitImpact( hitInfo.point, hitInfo.collider.tag );

                string impactSound = null;
                // Enemies take headshot or body damage; the score event is HEAD or BODY only when
                // that hit killed, else NONE, and it is still added with the weapon's bucket
                // score. Enemies already dead are skipped.
                if(hitInfo.collider.tag == "Enemy")
                {
                    EnemyScript enemy = (EnemyScript)hitInfo.collider.gameObject.GetComponent(typeof(EnemyScript));

                    if(enemy.IsAlive())
                    {
                        ScoreEvent scoreEvent;
                        if(enemy.IsHeadShot( hitInfo.point ))
                        {
                            enemy.ApplyDamage( hitInfo.point, weapon.GetHeadshotDamage() );
                            // Kill? check for headshot
                            if(enemy.IsAlive())
                                scoreEvent = ScoreEvent.NONE;
                            else
                            {
                                scoreEvent = ScoreEvent.HEAD;
                                enemy.SetHeadshotMode();
                            }

                            ScoreSystem.GetInstance().AddEvent( scoreEvent, weapon.headshotBucketScore );
                        }
                        else
                        {
                            enemy.ApplyDamage( hitInfo.point, weapon.GetBulletDamage() );
                            scoreEvent = enemy.IsAlive() ? ScoreEvent.NONE : ScoreEvent.BODY;

                            ScoreSystem.GetInstance().AddEvent( scoreEvent, weapon.bucketScore );
                        }
                    }
                }
                else
                {
                    // Other objects are handed to FLSystem with a direction pointing from the hit
                    // back to the camera.
                    Vector3 direction = (playerCamera.transform.position - hitInfo.point ).normalized;
                    FLSystem.GetInstance().HandleDamage( hitInfo.collider.gameObject, weapon.GetBulletDamage(), FLSystem.DMG_BULLET, direction );
                }
            }
        }
        else if(weaponState == WeaponState.RELOAD)
        {
            animator.Reload();
            Sounds.PlayerPlay( weapon.GetName() + "Reload", Sounds.VOLUME_RELOAD_WEAPON[weaponIndex] );
        }
        else if(weaponState == WeaponState.EMPTY)
        {
            Sounds.PlayerPlay( weapon.GetName() + "Empty", Sounds.VOLUME_EMPTY_WEAPON[weaponIndex] );
            // An empty weapon makes the player step one weapon in the -1 direction.
            SwitchWeapon( -1 );
        }
        else if( weaponState == WeaponState.START )
        {
            Sounds.PlayerPlay( weapon.GetName() + "Start", Sounds.VOLUME_MINIGUN_START );
            // Only START and STOP cast to Minigun; nozzleSpeed sets the playback offset, and STOP
            // uses its complement, so 0.3 starts the stop sound at 0.7.
            float offset = (weapon as Minigun).nozzleSpeed;
            Sounds.PlayerSetPlayOffset( offset );
        }
        else if( weaponState == WeaponState.STOP )
        {
            Sounds.PlayerPlay( weapon.GetName() + "Stop", Sounds.VOLUME_MINIGUN_STOP );
            float offset = (weapon as Minigun).nozzleSpeed;
            Sounds.PlayerSetPlayOffset( 1 - offset );
        }
    }

    /// <summary>
    /// Stores the zoom state and moves the camera to one of four offsets; it also affects spread,
    /// run speed and mouse sensitivity.
    /// </summary>
    public void SetZoomedCamera( bool toggle )
    {
        zoomedCamera = toggle;

        int weapon = weaponSystem.GetCurrentWeaponIndex();
        if(zoomedCamera)
            playerCamera.transform.localPosition = (weapon != Weapons.RPG) ? cameraZoomPosition : cameraRPGZoomPosition;
        else
            playerCamera.transform.localPosition = (weapon != Weapons.RPG) ? cameraNormalPosition : cameraRPGNormalPosition;
    }

    public void UpdateZoomCamera()
    {
        // Each press of Fire2 flips the zoom; holding it does nothing more.
        if(Input.GetButtonDown("Fire2"))
            SetZoomedCamera( !zoomedCamera );
    }

    public void UpdateRotation()
    {
        // Mouse look only runs while the cursor is locked.
        if(!Screen.lockCursor)
            return;

        Settings settings = Persistent.GetInstance().settings;

        float rotationX = Input.GetAxisRaw( "Mouse X" );
        // Raw input times the settings sensitivity times the per-mode vector; for example, 0.5 × 1
        // × 6 gives a yaw of 3 degrees.
        float rotateAmountX = rotationX * settings.mouseSensX;

        float rotationY = Input.GetAxisRaw ("Mouse Y");
        float rotateAmountY = rotationY * settings.mouseSensY;
        if(settings.mouseInvertedY) // invert Y axis?
            rotateAmountY *= -1;

        // zoomed in, reduce sensitivity
        if(zoomedCamera)
        {
            rotateAmountX *= zoomedMouseSensitivity.x;
            rotateAmountY *= zoomedMouseSensitivity.y;
        }
        else
        {
            // scale it with mouse sensitivity
            rotateAmountX *= mouseSensitivity.x;
            rotateAmountY *= mouseSensitivity.y;
        }
		
        Quaternion xQuaternion = Quaternion.AngleAxis( rotateAmountX, Vector3.up );
        // Yaw turns the whole player body, while pitch below only turns the camera.
        transform.localRotation = transform.localRotation * xQuaternion;

        // For example, pitch 18 plus 5 clamps to the maximum of 20.
        cameraRotationY = Mathf.Clamp( cameraRotationY + rotateAmountY, mouseMinimumY, mouseMaximumY );
        Quaternion yQuaternion = Quaternion.AngleAxis( cameraRotationY, Vector3.left );
        playerCamera.transform.localRotation = yQuaternion;

        animator.SetAimRotation( aimRotationFactor * cameraRotationY );

        // A fast horizontal mouse move while grounded and standing still triggers a turn
        // animation, with the foot sound only if the animator accepts the mode.
        if(Mathf.Abs( rotationX ) > stepOnRotationMargin && IsGrounded() && GetSpeed() < 0.1f)
        {
            if(animator.SetMode( rotationX < 0 ? ThirdPersonPlayerAnimation.PRIO_TURNLEFT : ThirdPersonPlayerAnimation.PRIO_TURNRIGHT, true ))
                Sounds.PlayerPlay( "TurnFeet", Sounds.VOLUME_PLAYER_TURN_FEET );
        }
    }

    /// <summary>
    /// Builds the move direction from raw axes relative to the body's facing and sets the speed and
    /// animation blend.
    /// </summary>
    public void UpdateSmoothedMovementDirection()
    {
        bool isGrounded = IsGrounded();

        Vector3 transformForward = transform.forward.normalized;
        Vector3 transformRight = transform.right.normalized;

		float v = Input.GetAxisRaw("Vertical");
		float h = Input.GetAxisRaw("Horizontal");
	
        Vector3 dir = h * transformRight + v * transformForward;
		moveDirection = dir.normalized;

        // Capping at 1 keeps diagonals from being faster: input (1,1) has magnitude about 1.414
        // and gives factor 1, so the speed is 10 at the default normalRunSpeed.
        float factor = Mathf.Min( 1, dir.magnitude );
		moveSpeed = factor * (!zoomedCamera ? normalRunSpeed : zoomedRunSpeed);

        Vector2 localDirection = new Vector2( h, v );
        float magnitude = localDirection.magnitude;
        // Zero input stays the zero vector instead of dividing by zero.
        if(magnitude > 0)
        {
            localDirection /= magnitude;
        }

        animator.SetLocalDirection( localDirection );
        animator.SetSpeed( factor );
    }

    /// <summary>
    /// Sets the vertical part of worldSpeed: a jump impulse, a ground reset, or gravity while
    /// airborne.
    /// </summary>
    public void UpdateJumpingAndGravity()
    {
        bool isGrounded = IsGrounded();
        // A jump needs ground contact, an expired timeout, control and a fresh button press.
        if(isGrounded && lastJumpTimer < Time.time && isControllable && Input.GetButtonDown("Jump"))
        {
            worldSpeed.y = FLSystem.playerJumpSpeed;
            lastJumpTimer = Time.time + jumpTimeout;
            animator.SetMode( ThirdPersonPlayerAnimation.PRIO_JUMP, false );
            jumping = true;

            Sounds.PlayerPlay( "Jump", Sounds.VOLUME_PLAYER_JUMP );
        }
        else if(isGrounded)
        {
            // Only the fall speed decides a hard landing; otherwise a finished jump returns to
            // standing.
            if(worldSpeed.y < landVelocityThreshold)
            {
                animator.SetMode( ThirdPersonPlayerAnimation.PRIO_LAND, false );
                Sounds.PlayerPlay( "Land", Sounds.VOLUME_PLAYER_LAND );
            }
            else if(jumping)
                animator.SetMode( ThirdPersonPlayerAnimation.PRIO_STAND, true );

            jumping = false;
            // A small downward speed keeps the controller pressing into the ground so
            // CollidedBelow stays set on the next Move.
            worldSpeed.y = -1;
        }
        else
        {
            // Adds FLSystem.playerGravity each second while airborne.
            worldSpeed.y += FLSystem.playerGravity * Time.deltaTime;
        }
    }

    public void Update()
    {
        // Health regenerates only while alive, up to maxHP.
        if(IsAlive())
            hitPoints = Mathf.Min( maxHP, hitPoints + Time.deltaTime * FLSystem.regenerateHPPerSecond );

        ValidateDiffuseTexture();

        // Input is ignored during the first half second of game time and while not controllable;
        // the player then stops but still falls.
        if(isControllable && Time.time > 0.5f)
        {
            UpdateRotation();
            UpdateSmoothedMovementDirection();
            UpdateZoomCamera();
            UpdateWeapons();
        }
        else
        {
            moveSpeed = 0;
            animator.SetSpeed( 0 );
        }

        // Apply gravity
        UpdateJumpingAndGravity();

        // Move the controller
        Vector3 velocity = moveDirection * moveSpeed + worldSpeed;
        CharacterController controller = (CharacterController)GetComponent(typeof(CharacterController));
        collisionFlags = controller.Move( Time.deltaTime * velocity );
    }

    /// <summary>
    /// Touching a "Pickup" object applies its effect and then destroys the object, even when it has
    /// no PickupScript.
    /// </summary>
    public void OnControllerColliderHit( ControllerColliderHit hit )
    {
        GameObject other = hit.gameObject;
        if(other && other.tag == "Pickup")
        {
            PickupScript pickup = (PickupScript)other.GetComponent(typeof(PickupScript));
            if(pickup)
            {
                if( pickup.pickupType == PickupType.Minigun )
                {
                    // The minigun is added, its clip is set to 250 and it is equipped at once.
                    weaponSystem.InventoryAdd( Weapons.MINIGUN );
                    weaponSystem.GetWeapon(Weapons.MINIGUN).SetClipAmmo(250);
                    SwitchToWeapon( Weapons.MINIGUN );
                    Sounds.PlayerPlayOneShot( "PickupMinigun", Sounds.VOLUME_PICKUP_MINIGUN );
                }
                else if(pickup.pickupType == PickupType.Ammo)
                {
                    // An ammo crate refills the FAMAS, RPG and radio and marks them collected; the
                    // minigun gets ammo only if already collected.
                    Weapon famas = weaponSystem.GetWeapon( Weapons.FAMAS );
                    famas.AddAmmo( 650 );
                    famas.collected = true;
                    Weapon rpg = weaponSystem.GetWeapon( Weapons.RPG );
                    rpg.SetClipAmmo( 4 );
                    rpg.collected = true;
                    Weapon radio = weaponSystem.GetWeapon( Weapons.RADIO );
                    radio.collected = true;
                    radio.SetClipAmmo(1);
                    Weapon minigun = weaponSystem.GetWeapon( Weapons.MINIGUN );
                    if (minigun.IsCollected())
                        minigun.AddAmmo( 100 );

                    Sounds.PlayerPlayOneShot( "PickupAmmoCrate", Sounds.VOLUME_PICKUP_AMMOCRATE );
                }
                else if(pickup.pickupType == PickupType.Repair)
                {
                    FLSystem.GetInstance().RepairTownHallDoor();
                    Sounds.PlayerPlayOneShot( "PickupToolBox", Sounds.VOLUME_PICKUP_TOOLBOX );
                }
            }
            Destroy( other );
        }
    }



    // Various getters
    public float GetSpeed() { return moveSpeed; }
    public bool IsGrounded() { return (collisionFlags & CollisionFlags.CollidedBelow) != 0; }
    public Vector3 GetDirection() { return moveDirection; }
    /// <summary>
    /// Tags the object as "Player" when Unity resets the component.
    /// </summary>
    public void Reset() { gameObject.tag = "Player"; }

    // Delegated stuff
    public float GetHitPoints() { return hitPoints; }
    public float GetMaxHitPoints() { return maxHP; }
    public bool IsAlive() { return hitPoints > 0; }

    /// <summary>
    /// Picks a skin texture for the health band, changing the material only when the band changes.
    /// With maxHP 100: 100 gives (400-1)/100 = 3, so index 0; 75 gives 2, so index 1; 50 gives 1,
    /// so index 2; 25 and 0 give 0, so index 3.
    /// </summary>
    public void ValidateDiffuseTexture()
    {
        int index = (int)((4 * hitPoints - 1) / maxHP);
        index = Mathf.Clamp( 3 - index, 0, 3 );
        if(index != skinDiffuseIndex)
        {
            skinnedMeshRenderer.material.mainTexture = skinDiffuseTextures[index];
            skinDiffuseIndex = index;
        }
    }

    /// <summary>
    /// Screams only after the previous scream clip has finished playing; hits during a scream play
    /// a blood splatter instead.
    /// </summary>
    private void PlayHitSound()
    {
        if(Time.time > screamTimer)
        {
            int n = UnityEngine.Random.Range( 0, playerScreams.Length );
            string clip = playerScreams[n];

            Sounds.PlayerPlayOneShot( clip, Sounds.VOLUME_PLAYER_HIT_SCREAM );
            screamTimer = Time.time + Sounds.GetClipLength( clip );
        }
        else
            Sounds.PlayerPlayOneShot( "p_BloodSplatterB", Sounds.VOLUME_PLAYER_HIT_BLOOD );
    }

    /// <summary>
    /// Does nothing when dead or invincible. Health drops to zero at most; reaching zero ends the
    /// round as a loss and plays the death animation. Otherwise a grounded player plays a hit
    /// reaction.
    /// </summary>
    public void ApplyDamage( Vector3 posWS, int damage )
    {
        if(!IsAlive() || isInvincible)
            return;
        
        PlayHitSound();
        ValidateDiffuseTexture();

        hitPoints = Mathf.Max( 0, hitPoints - damage );

        if(hitPoints <= 0)
        {
            FLSystem.GetInstance().EndTrigger( false );
            animator.SetMode( ThirdPersonPlayerAnimation.PRIO_DIE, false );
        }
        else if(IsGrounded())
        {
            // The hit position is turned into the player's local space so the animator can react
            // to the side it came from.
            Vector3 dir = transform.InverseTransformPoint( posWS );
            animator.Hit( dir );
        }
    }

    public void SetControllable( bool toggle )
    {
        isControllable = toggle;
    }

    public void SetInvincible( bool toggle )
    {
        isInvincible = toggle;
    }

    public float GetErrorBase()
    {
        // The zoomed base spread is used in place of the normal one; GetTarget and the crosshair
        // both add errorAccum to it.
        return zoomedCamera ? FLSystem.zoomedErrorBase : FLSystem.normalErrorBase;
    }

    public float GetErrorAccum()
    {
        return errorAccum;
    }

    public Camera GetCamera()
    {
        return playerCamera;
    }

    public void OnTriggerEnter( Collider other )
    {
        GameObject go = other.transform.gameObject;
        if(go)
        {
            // Leaving the world through a "WorldBounds" trigger hides the player, spawns an
            // explosion and applies 1000 damage, enough to kill at the default maxHP of 100 unless
            // invincible.
            if(go.tag == "WorldBounds")
            {
                SetShowPlayer( false );
                
                FLSystem system = FLSystem.GetInstance();
                system.SpawnRPGExplosion( transform.position, transform.rotation );
                ApplyDamage( transform.position, 1000 );
            }
        }
    }

    /// <summary>
    /// Passes weapon setup on to the PlayerWeaponSystem on the same object.
    /// </summary>
    public void InitWeapons()
    {
        PlayerWeaponSystem weapons = (PlayerWeaponSystem)GetComponent(typeof(PlayerWeaponSystem));
        weapons.InitWeapons();
    }
}
