/*
 * Plays a character's body animations in response to movement, weapon and combat calls. Start
 * assigns each named clip to a layer: looping locomotion; one-shot jump, land and turn clips;
 * additive shoot and reload limited to the spine; additive hits; and clamped deaths. Each frame,
 * Update runs a state machine keyed on a blend priority that callers raise through SetMode, while
 * PlayAdditive layers short clips by their own priority. Weapon clips are named by the current
 * weapon's name plus a suffix. SetAnimationNode and SetWeaponNames must run before Start, and
 * SetCurrentWeapon before the first Update, or these methods throw. LateUpdate then overrides the
 * aim bone's pitch.
 */
using System;

[Serializable] // Needed for proper prefab reloading
[UnityEngine.AddComponentMenu("Third Person Player/Third Person Player Animation")]
public class ThirdPersonPlayerAnimation
	: UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Blend priorities; Update switches on these values as plain numbers 0 to 6, so they must keep
	/// these values and this order.
	/// </summary>
	public static int PRIO_STAND = 0;
	public static int PRIO_TURNLEFT = 1;
	public static int PRIO_TURNRIGHT = 2;
	public static int PRIO_MOVE = 3;
	public static int PRIO_JUMP = 4;
	public static int PRIO_LAND = 5;
	public static int PRIO_DIE = 6;
	
	/// <summary>
	/// Additive priorities: a new additive clip only replaces a lower one, so reload beats shoot,
	/// and shoot beats hit.
	/// </summary>
	public static int PRIO_ADD_NONE = 0;
	public static int PRIO_ADD_HIT = 1;
	public static int PRIO_ADD_SHOOT = 2;
	public static int PRIO_ADD_RELOAD = 3;
	
	private static string[] dieNames = new string[]{"DiePullBackwards", "DieFallOnKnees", "DieFlyBackwards"};
	
	private string currentBlendAnimation;
	private int currentBlendAnimationPrio;
	private string currentAdditiveAnimation;
	private int currentAdditiveAnimationPrio;
	/// <summary>
	/// Movement direction in the character's local plane; Update scales it by normSpeed before
	/// picking a run or strafe clip.
	/// </summary>
	private UnityEngine.Vector2 localDirection = new UnityEngine.Vector2(0, 1);
	private float normSpeed = 0f;
	private static float aimRotationBase = 340.0f;

	private Weapon currentWeapon;

	public void SetWeaponNames (string[] names)
	{
		weaponNames = names;
		if (names.Length > 1){ //bad but who cares
			// More than one weapon means the player, so footsteps turn on and PlayFootStep uses
			// the player's one-shot sounds instead of positional enemy sounds.
			isPlayer = true;
			enableFootsteps = true;
		}
	}

	public void SetAnimationNode(UnityEngine.Transform animationNode)
	{
		armatureRoot = animationNode.Find("PlayerArmature");
		animationRoot = animationNode.animation; 
	}

	public void SetLocalDirection (UnityEngine.Vector2 direction)
	{
		localDirection = direction; 
	}

	public void SetSpeed(float speed)
	{
		normSpeed = speed; 
	}

	public void SetCurrentWeapon(Weapon weapon)
	{
		// Stops the running clip before the switch, since its full name is built from the current
		// weapon's name.
		StopBlend();
		currentWeapon = weapon;
	}

	public bool IsDeadTriggerSet()
	{
		return deadTrigger;
	}
	
	public void Start()
	{
		if (!animationRoot) 
			throw new System.Exception("animationRoot not found!");
		if (!armatureRoot)
			throw new System.Exception("armatureRoot not found!");
		if (weaponNames == null) 
			throw new System.Exception("Weapons not set!");
		if (animationRoot.clip)
			throw new System.Exception("Please remove default clip from this node: " + Utils.GetPath(transform));
		
		UnityEngine.Transform spineNode = armatureRoot.Find("master/spinebase/spine.top");
		
		int layerId = 1;
		
		string stateName;
		UnityEngine.AnimationState state;
		
		foreach(string weaponName in weaponNames){
			state = null;
			// These five looping clips are required for every weapon and share layer 1, which
			// SyncLayer later keeps in step.
			foreach (string s in new string[]{"_Stand", "_RunForward", "_RunBackward", "_StrafeLeft", "_StrafeRight"}){
				stateName = weaponName + s;
				state = animationRoot[stateName];
				if (!state)
					throw new System.Exception("Animation name: " + stateName + " not found!");
					
				if (state) 
				{
					state.layer = layerId;
					state.wrapMode = UnityEngine.WrapMode.Loop;
				}
			}

			// Jump, land and turn clips are optional; jump clamps on its last frame so Update can
			// hold it until another mode takes over.
			foreach (string s in new string[]{"_Jump", "_Land", "_TurnLeft", "_TurnRight"}){
				stateName = weaponName + s;
				state = animationRoot[stateName];

				if (state)
				{
					state.layer = 2;
					state.wrapMode = s == "_Jump" ? UnityEngine.WrapMode.ClampForever : UnityEngine.WrapMode.Once;
				}
			}
			
			//additive shoot
			stateName = weaponName + "_Shoot";
			state = animationRoot[stateName];
			if (!state)
				throw new System.Exception("Animation Name: " + stateName + " not found!");

			state.layer = 3;
			state.wrapMode = UnityEngine.WrapMode.Once;
			state.blendMode = UnityEngine.AnimationBlendMode.Additive;
			// Mixing on the spine node limits the additive shoot to that bone and its children,
			// leaving the legs to the locomotion clips.
			state.AddMixingTransform(spineNode);
			
			//additive reload
			stateName = weaponName + "_Reload";
			state = animationRoot[stateName];
			if (state){
				state.layer = 4;
				state.wrapMode = UnityEngine.WrapMode.Once;
				state.blendMode = UnityEngine.AnimationBlendMode.Additive;
				state.AddMixingTransform(spineNode);
			}
		}
		
		animationRoot.SyncLayer(layerId); // Make sure all movement animations will fade nice into each other
		
		//additive hit
		foreach (string s in new string[]{"HitLeft", "HitRight", "HitBackLeft", "HitBackRight", "HitBackHead"}){
			state = animationRoot[s];
			if (!state)
				throw new System.Exception("Animation Name: " + s + " not found!");

			state.layer = 5;
			state.blendMode = UnityEngine.AnimationBlendMode.Additive;
			state.wrapMode = UnityEngine.WrapMode.Once;
		}
		
		//die
		foreach (string s in dieNames){
			state = animationRoot[s];
			if (!state)
				throw new System.Exception("Animation Name: " + s + " not found!");
			state.layer = 6;
			state.wrapMode = UnityEngine.WrapMode.ClampForever;
		}
		
		// Stops everything so nothing plays until Update picks a clip.
		animationRoot.Stop();
	}
	
	//5frame width at 24fps = 0.2 seconds
	public void CheckFootsteps (string animationName, float timeLeft, float timeRight)
	{
		if (enableFootsteps && currentBlendAnimationPrio == PRIO_MOVE)
		{
			UnityEngine.AnimationState state = animationRoot[currentWeapon.GetName() + animationName];
			// Wraps the looping clip's time into one cycle. A step fires when this frame's span
			// crosses a marker; e.g. curTime 0.18 plus deltaTime 0.033 crosses 0.20 on the forward
			// run.
			float curTime   =  UnityEngine.Mathf.Repeat (state.time, state.length);
			float deltaTime = curTime + UnityEngine.Time.deltaTime;
			if ((curTime < timeLeft  && deltaTime > timeLeft) ||
			 	(curTime < timeRight && deltaTime > timeRight))
			{
				PlayFootStep();
				FLSystem.GetInstance().EmitImpact(transform.position, FLSystem.EMIT_FOOTSTEPCLOUD);
			}
		}
	}

	private void PlayFootStep ()
	{
		if (isPlayer)
			Sounds.PlayerPlayOneShot("Footstep0"+(footstepIndex+1), Sounds.VOLUME_PLAYER_FOOTSTEP);
		else
			Sounds.PlayClipAtPoint(armatureRoot.position, "p_Footstep0"+(footstepIndex+1), Sounds.VOLUME_ENEMY_FOOTSTEP);
		
		// Cycles through eight footstep clips, numbered 1 to 8 in their names.
		footstepIndex = (footstepIndex+1)%8;
	}

	private bool IsMoving ()
	{
		return normSpeed > 0.1f;
	}

	public bool SetMode (int mode, bool force)
	{
		// Reports a difference even when the new mode is rejected. Without force, only a higher
		// priority replaces the current one: e.g. JUMP replaces MOVE, but TURNLEFT does not.
		bool hasChanged = mode != currentBlendAnimationPrio;
		if (force || mode > currentBlendAnimationPrio)
			currentBlendAnimationPrio = mode;
		return hasChanged;
	}

	private void StopBlend ()
	{
		if (currentBlendAnimation != null){
			animationRoot.Stop(currentWeapon.GetName()+currentBlendAnimation);
			currentBlendAnimation = null;
		}
	}

	private bool Play (string animation)
	{
		string weaponName = currentWeapon.GetName();
		// Returns true while the clip is running or has just started. Once it has ended, it
		// returns false and clears the name so the caller can change mode.
		if (currentBlendAnimation != animation)
		{
			if (currentBlendAnimation != null)
				animationRoot.Stop(weaponName+currentBlendAnimation);
			animationRoot.Play(weaponName+animation);
			currentBlendAnimation = animation;
			return true;
		}
		else if (!animationRoot.IsPlaying(weaponName+animation))
		{
			currentBlendAnimation = null;
			return false;
		}
		else
		{
			return true;
		}
	}

	private void CrossFade (string animation)
	{
		// Only fades on a change of clip, so calling it every frame does not restart the 0.3 s
		// fade.
		if (currentBlendAnimation != animation)
		{
			animationRoot.CrossFade(currentWeapon.GetName()+animation, 0.3f, UnityEngine.PlayMode.StopAll);
			currentBlendAnimation = animation;
		}
	}

	private bool deadTrigger = false;

	public void Update()
	{
		if (currentWeapon == null)
			throw new System.Exception("Current weapon invalid");
		
		int nextMode = currentBlendAnimationPrio;
		switch(nextMode)
		{
		case 0:		// PRIO_STAND
			CrossFade("_Stand");
			if (IsMoving())
				SetMode(PRIO_MOVE, true);
			break;
		case 1:		// PRIO_TURNLEFT
			if (IsMoving())
			{
				StopBlend();
				SetMode(PRIO_MOVE, true);
			}
			else if (!Play ("_TurnLeft"))
				SetMode(PRIO_STAND, true);
			break;
		case 2:		// PRIO_TURNRIGHT
			if (IsMoving())
			{
				StopBlend();
				SetMode(PRIO_MOVE, true);
			}
			else if (!Play ("_TurnRight"))
				SetMode(PRIO_STAND, true);
			break;
		case 3:		// PRIO_MOVE
			if (!IsMoving()){
				SetMode(PRIO_STAND, true);
			}
			else
			{
				// Forward and backward win over strafing; e.g. direction (0.6, 0.8) at speed 0.5
				// gives (0.3, 0.4), so the forward run plays. If both components stay within ±0.2,
				// the last clip keeps playing.
				UnityEngine.Vector2 direction = localDirection * normSpeed;
				string animation = null;

				if (direction.y > 0.2f)
				{	// forwards
					animation = "_RunForward";
					CrossFade(animation);
					CheckFootsteps(animation, 0.20f, 0.44f);
				}
				else if (direction.y < -0.2f) 
				{	// backwards
					animation = "_RunBackward";
					CrossFade(animation);
					CheckFootsteps(animation, 0.20f, 0.44f);
				}
				else if (direction.x < -0.2f) 
				{	// left
					animation = "_StrafeLeft";
					CrossFade(animation);
					CheckFootsteps(animation, 0.10f, 0.20f);
				}
				else if (direction.x > 0.2f) 
				{	// right
					animation = "_StrafeRight";
					CrossFade(animation);
					CheckFootsteps(animation, 0.10f, 0.20f);
				}
			}
			break;
		case 4:		// PRIO_JUMP
			// The jump stays until a caller sets a higher mode or forces a new one.
			Play ("_Jump");
			break;
		case 5:		// PRIO_LAND
			if (IsMoving())
			{
				StopBlend();
				SetMode(PRIO_MOVE, true);
			}
			else if (!Play ("_Land"))
				SetMode(IsMoving() ? PRIO_MOVE : PRIO_STAND, true);
			break;
		case 6:		// PRIO_DIE
			if (currentBlendAnimation == null || !currentBlendAnimation.StartsWith("Die"))
			{
				StopBlend();
				// Picks one of the three death clips at random; the integer Range excludes its
				// upper bound.
				string newDieName = dieNames[UnityEngine.Random.Range(0,dieNames.Length)];
				animationRoot.Play(newDieName);
				currentBlendAnimation = newDieName;
			}
			else
			{
				UnityEngine.AnimationState dieAnimation = animationRoot[currentBlendAnimation];
				// Death clips clamp forever, so their time keeps growing past the clip length and
				// sets deadTrigger once the clip is done.
				deadTrigger = dieAnimation.time > dieAnimation.clip.length;
			}
			break;
		}
	}

	public void PlayAdditive (int addMode, string animation)
	{
		// A finished additive clip frees its slot, so any priority can play next.
		if (!animationRoot.IsPlaying(currentAdditiveAnimation)){
			currentAdditiveAnimation = null;
			currentAdditiveAnimationPrio = PRIO_ADD_NONE;
		}
			
		// E.g. during a reload (3) a shoot (2) is ignored, while a shoot replaces a running hit
		// (1).
		if (addMode > currentAdditiveAnimationPrio)
		{
			if (currentAdditiveAnimation != null)
				animationRoot.Stop(currentAdditiveAnimation);
			animationRoot.Play(animation);
			currentAdditiveAnimation = animation;
			currentAdditiveAnimationPrio = addMode;
		}
	}

	public void UpdateAnimationInfo ()
	{
		string info = "speed: " 
			+ normSpeed + " blend(" + currentBlendAnimationPrio + "): "
			+ currentBlendAnimation + " add(" + currentAdditiveAnimationPrio + "): "
			+ currentAdditiveAnimation 
			+ "\n\n";

		foreach (UnityEngine.AnimationState state in animationRoot)
		{
			if (state.weight > 0)
			{
				info += string.Format ("{0}: {1:0.00}/{2:0.00} weight: {3:0.00}\n",
				                       state.name, state.time, state.clip.length, state.weight);
			}
		}
		FLSystem.Log(info);
	}

	private float aimRotation = aimRotationBase;
	
	public void SetAimRotation (float aimRotation)
	{
		// The offset is added to a base pitch of 340 degrees; e.g. 15 gives 355.
		this.aimRotation = aimRotationBase + aimRotation;
	}

	private UnityEngine.Transform aimRotationTransform;

	public void SetAimRotationTransform (UnityEngine.Transform trans)
	{
		aimRotationTransform = trans;
	}

	public void LateUpdate()
	{
		// Runs in LateUpdate so the pitch overrides the pose the animation just set; it is skipped
		// while dying so death clips play unchanged.
		if (aimRotationTransform && currentBlendAnimationPrio != PRIO_DIE){
			UnityEngine.Quaternion rotation = aimRotationTransform.rotation;
			UnityEngine.Vector3 euler = rotation.eulerAngles;
			euler.x = aimRotation;
			rotation.eulerAngles = euler;
			aimRotationTransform.rotation = rotation;
		}
	}

	public void Shoot ()
	{
		PlayAdditive(PRIO_ADD_SHOOT, currentWeapon.GetName()+"_Shoot");
		
		// The blast copy shows for 0.08 s before it is destroyed.
		UnityEngine.GameObject blast = currentWeapon.InstantiateBlastObject();
		if (blast)
			UnityEngine.GameObject.Destroy(blast, 0.08f);
	}
	
	public void Reload ()
	{		
		PlayAdditive(PRIO_ADD_RELOAD, currentWeapon.name+"_Reload");
	}

	public void Hit (UnityEngine.Vector3 pos)
	{
		string addHit = null;
		// Back hits above 2.0 on y play the head clip; otherwise the sign of x picks the side,
		// e.g. (0.5, 1, -1) gives HitBackLeft.
		if (pos.z < 0){ // back
			if (pos.y > 2.0f)
				addHit = "HitBackHead";
			else if (pos.x > 0)
				addHit = "HitBackLeft";
			else
				addHit = "HitBackRight";
		}	
		else{ // front
			if (pos.x > 0)
				addHit = "HitLeft";
			else
				addHit = "HitRight";
		}
		
		PlayAdditive(PRIO_ADD_HIT, addHit);
	}

	private bool walkEnabled = true;
	private int footstepIndex = 0;
	private bool enableFootsteps = false;

	private bool isPlayer = false;
	private string[] weaponNames;

	// Variables about this: don't change!

	private UnityEngine.Animation animationRoot;
	private UnityEngine.Transform armatureRoot;
}
