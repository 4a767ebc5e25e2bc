// The Game level. Map (one frame: x east, z north, y up, ground top at y = 0; play area -100..100):
//   player start (0,0,0) facing north; camera over the right shoulder, 7 behind
//   house north (0,70) behind path 1's spawn, house west (-35,30), house south (-7,-8) hiding the player from
//     path 3's door shooter
//   town hall (-35,0), 20 x 16 x 8, door in its east wall at (-25,0) facing east; barricades 1..6 stacked
//     outside the door (1 outermost, x -23.25 .. -24.5), Target1..6 a little east of each
//   tent (25,-15); supplies dropped from 20 up at (15,-8) repair, (20,-2) minigun, (12,-18) ammo
//   paths: 1 AK47 (0,50) -> (0,32) -> (0,10), straight at the player
//          2 exploder from the north (-10,85) -> (-15,45) -> (-10,15) -> EXPLODE (-14,1)
//          3 AK47 from the south-west (-30,-70) -> (-20,-35) -> SHOOTDOOR (-13,-14), 18 from the door
//          4 RPG from the north-west (-45,70) -> (-35,50) -> (-22,28)
//          5 AK47 from the east (70,30) -> (45,20) -> (45,-5) -> GOTO 2 once more -> VANISH (80,-30)
//          6 exploder from the south (15,-80) -> (-5,-50) -> (-22,-20), waits 6 s (after 2) -> EXPLODE (-16,-3)
//   chickens by the tent (15,-25) (17,-28) (12,-30); football (5,-8)
//   world bounds: trigger walls just beyond +-100 on all four sides
using System;
using System.Globalization;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// BuildGame builds the Game level in code: the player prefab with its camera, guns and
	/// armature, the ground, the buildings, the town hall with barricades stacked in its door, the
	/// tent with its supply drops, the props, trigger walls around the play area, six wave paths
	/// parsed from short text lines, and the System object whose FLSystem, FLHUD and other scripts
	/// get the prefabs they spawn. The helpers build on each other: Node places a child, Shape adds
	/// a MeshRenderer, Box adds a BoxCollider, and Building lifts a Box onto the ground on layer 8.
	/// Each prefab goes to Engine.MakePrefab only after all its children are attached. One skin and
	/// one persistent prefab are made first and shared by the HUD, the messages and the in-game
	/// menu.
	/// </summary>
	static readonly string[] moves = { "_Stand", "_RunForward", "_RunBackward", "_StrafeLeft", "_StrafeRight", "_Jump", "_Land", "_TurnLeft", "_TurnRight", "_Shoot", "_Reload" };
	/// <summary>
	/// Clip lengths in seconds, read by index together with moves. Both arrays must hold the same
	/// count (11), or Character reads past the end.
	/// </summary>
	static readonly float[] moveLengths = { 2, 0.67f, 0.67f, 0.5f, 0.5f, 0.6f, 0.4f, 0.5f, 0.5f, 0.1f, 1.5f };
	/// <summary>
	/// Character gives names starting with "Die" 1.6 s clips and the others 0.4 s clips.
	/// </summary>
	static readonly string[] hitsAndDeaths = { "HitLeft", "HitRight", "HitBackLeft", "HitBackRight", "HitBackHead", "DiePullBackwards", "DieFallOnKnees", "DieFlyBackwards" };
	/// <summary>
	/// Character nests each bone under the one before it, at the offset of the same index in
	/// boneOffsets.
	/// </summary>
	static readonly string[] bones = { "master", "spinebase", "spine.top", "Shoulder_L", "arm.upper_L", "arm.lower_L", "hand_L" };
	static readonly Vector3[] boneOffsets = { Vector3.zero, V(0, 1, 0), V(0, 0.4f, 0), V(0.25f, 0.1f, 0), V(0.05f, -0.15f, 0.05f), V(0.05f, -0.1f, 0.15f), V(0, 0, 0.1f) };
	/// <summary>
	/// This equals the sum of the bone offsets: x 0.25+0.05+0.05 = 0.35, y 1+0.4+0.1-0.15-0.1 =
	/// 1.25, z 0.05+0.15+0.1 = 0.3. So the attach nodes and guns, which sit straight under their
	/// owner, land where the hand_L chain ends.
	/// </summary>
	static readonly Vector3 hand = V(0.35f, 1.25f, 0.3f);

	public static void BuildGame()
	{
		GUISkin skin = Skin();
		// Made once, so FLSystem and the in-game menu refer to the same prefab.
		GameObject persistent = PersistentPrefab();

		GameObject player = Node("PlayerPrefab", null);
		player.tag = "Player";
		Controller(player);
		ThirdPersonController controller = Add<ThirdPersonController>(player);
		controller.skinDiffuse0 = Tex("player-diffuse0");
		controller.skinDiffuse1 = Tex("player-diffuse1");
		controller.skinDiffuse2 = Tex("player-diffuse2");
		controller.skinDiffuse3 = Tex("player-diffuse3");
		Add<ThirdPersonPlayerAnimation>(player);
		Add<PlayerWeaponSystem>(player);
		Add<AudioSource>(player).playOnAwake = false;
		// The camera's offset is read from the controller right after it is added, so it takes the
		// component's default cameraNormalPosition.
		MainCamera(player).transform.localPosition = controller.cameraNormalPosition;
		// weaponNames serves as both the clip weapons and the attach-node weapons. That gives 11
		// move clips per weapon plus the 8 hit and death clips.
		Add<SkinnedMeshRenderer>(Character(player, "PlayerCharacterFBX", PlayerWeaponSystem.weaponNames, PlayerWeaponSystem.weaponNames)).sharedMesh = NamedMesh("Player");
		// Player guns go on layer 11. Enemy guns use layer 0.
		foreach (string weapon in PlayerWeaponSystem.weaponNames) Gun(player, weapon, 11);

		GameObject terrain = Node("Terrain", null);
		terrain.tag = "Terrain";
		// Layer 8 is shared by the ground, every Building and the door collider.
		terrain.layer = 8;
		BoxCollider ground = Add<BoxCollider>(terrain);
		// A centre of -5 with a height of 10 puts the top face at y = 0. The 300 width spans
		// -150..150, beyond the bounds walls.
		ground.center = V(0, -5, 0);
		ground.size = V(300, 10, 300);

		GameObject town = Node("Town", null);
		Building("HouseNorth", town, V(0, 0, 70), V(12, 6, 10));
		Building("HouseWest", town, V(-35, 0, 30), V(12, 6, 10));
		Building("HouseSouth", town, V(-7, 0, -8), V(6, 5, 6));

		GameObject levelData = Node("LevelData", null);
		GameObject townHall = Node("TownHall", levelData, V(-35, 0, 0));
		Building("WallWest", townHall, V(-10, 0, 0), V(0.5f, 8, 16));
		Building("WallNorth", townHall, V(0, 0, 8), V(20, 8, 0.5f));
		Building("WallSouth", townHall, V(0, 0, -8), V(20, 8, 0.5f));
		// The east wall is split around a doorway. The two 6-wide pieces at z ±5 cover 2..8 and
		// -8..-2, and the top piece is lifted to y 4..8. That leaves a 4 x 4 opening at z -2..2, y
		// 0..4, which the door collider fills.
		Building("WallEastNorth", townHall, V(10, 0, 5), V(0.5f, 8, 6));
		Building("WallEastSouth", townHall, V(10, 0, -5), V(0.5f, 8, 6));
		Building("WallEastTop", townHall, V(10, 4, 0), V(0.5f, 4, 4));
		Building("Roof", townHall, V(0, 8, 0), V(20, 0.5f, 16));
		GameObject door = Node("TownHallDoor", levelData, V(-25, 0, 0));
		for (int i = 1; i <= 6; i++)
		{
			// Local to the door at x = -25: i = 1 gives 1.75 (world -23.25, outermost) and i = 6
			// gives 0.5 (world -24.5). Each target sits 1.2 further east.
			float x = 0.5f + 0.25f * (6 - i);
			Shape("" + i, door, V(x, 2, 0));
			Node("Target" + i, door, V(x + 1.2f, 0, 0));
		}
		// The break clip lasts 1 s and does not play on wake, so it waits for an explicit Play.
		Anim(Shape("TownHallDoorAnimationFBX", levelData, V(-25, 2, 0)), "TownHallDoorBreak", 1, false);
		GameObject doorCollider = Box("TownHallDoorCollider", levelData, V(-25, 2, 0), V(0.5f, 4, 4)).gameObject;
		doorCollider.tag = "TownhallDoor";
		doorCollider.layer = 8;

		GameObject tent = Node("Tent", null, V(25, 0, -15));
		TentScript tentScript = Add<TentScript>(tent);
		tentScript.ammoPickupPrefab = Pickup("AmmoPickup", PickupType.Ammo);
		tentScript.minigunPickupPrefab = Pickup("MinigunPickup", PickupType.Minigun);
		tentScript.repairPickupPrefab = Pickup("RepairPickup", PickupType.Repair);
		// Made at the root, so its fly-by of 5 s and its fade from 4 to 5 s run from wherever the
		// tent script spawns it.
		GameObject supplyPlane = Aircraft("SupplyPlane", null, Vector3.zero, 5);
		Fade(supplyPlane, 4, 5);
		Engine.MakePrefab(supplyPlane);
		tentScript.supportAircraftPrefab = supplyPlane;
		tentScript.planePos = V(25, 30, -75);
		// These points are local to the tent at (25,0,-15). Repair lands at world (15,20,-8),
		// minigun at (20,20,-2) and ammo at (12,20,-18).
		tentScript.dropRepairTransform = Node("DropRepair", tent, V(-10, 20, 7)).transform;
		tentScript.dropMinigunTransform = Node("DropMinigun", tent, V(-5, 20, 13)).transform;
		tentScript.dropAmmoTransform = Node("DropAmmo", tent, V(-13, 20, -3)).transform;
		Add<AudioSource>(tent).loop = true;
		GameObject hq = Shape("HQTent", tent, Vector3.zero);
		Shape("HQTentGreenLight", hq, V(-1, 3, 2));
		Shape("HQTentRedLight", hq, V(1, 3, 2));

		// The array holds flat x,z pairs. The loop steps by 2, so i/2+1 names the chickens
		// Chicken1..3, and an odd-length array would read past the end.
		float[] chickens = { 15, -25, 17, -28, 12, -30 };
		for (int i = 0; i < chickens.Length; i += 2) Box("Chicken" + (i / 2 + 1), null, V(chickens[i], 0.3f, chickens[i + 1]), V(0.4f, 0.6f, 0.6f)).tag = "Chicken";
		BoxCollider football = Box("Football", null, V(5, 0.25f, -8), V(0.5f, 0.5f, 0.5f));
		football.tag = "Football";
		Add<Rigidbody>(football.gameObject).mass = 0.5f;
		GameObject bounds = Node("WorldBounds", null);
		for (int side = 0; side < 4; side++)
		{
			// Sides 0 and 1 run east-west at z = ±110, and sides 2 and 3 run north-south at x =
			// ±110. At 20 thick their inner faces lie at ±100, and at 240 long (±120) they overlap
			// at the corners.
			Vector3 along = side < 2 ? V(240, 100, 20) : V(20, 100, 240);
			Vector3 at = side < 2 ? V(0, 0, side == 0 ? 110 : -110) : V(side == 2 ? 110 : -110, 0, 0);
			BoxCollider wall = Box(new string[] { "North", "South", "East", "West" }[side], bounds, at, along);
			wall.isTrigger = true;
			wall.tag = "WorldBounds";
		}

		GameObject paths = Node("WavePaths", null);
		Add<NodeSystemVisualizer>(paths);
		// Each node line reads "x z TYPE [data [data2]]". WaveSpawner finds path id as
		// "/WavePaths/<id>", and Awake validates the ids its waves use against these objects.
		AddWavePath(paths, 1, EnemyType.AK47, "0 50 WAIT 1", "0 32 WAIT 2", "0 10 WAIT 0");
		AddWavePath(paths, 2, EnemyType.Exploder, "-10 85 WAIT 1", "-15 45 WAIT 0", "-10 15 WAIT 1", "-14 1 EXPLODE");
		AddWavePath(paths, 3, EnemyType.AK47, "-30 -70 WAIT 1", "-20 -35 WAIT 0", "-13 -14 SHOOTDOOR");
		AddWavePath(paths, 4, EnemyType.RPG, "-45 70 WAIT 1", "-35 50 WAIT 3", "-22 28 WAIT 0");
		// The fourth node parses into data = 2 and data2 = 1.
		AddWavePath(paths, 5, EnemyType.AK47, "70 30 WAIT 1", "45 20 WAIT 2", "45 -5 WAIT 2", "50 8 GOTO 2 1", "80 -30 VANISH");
		AddWavePath(paths, 6, EnemyType.Exploder, "15 -80 WAIT 1", "-5 -50 WAIT 0", "-22 -20 WAIT 6", "-16 -3 EXPLODE");

		GameObject system = Node("System", null);
		FLSystem flSystem = Add<FLSystem>(system);
		flSystem.persistentPrefab = persistent;
		// The arguments are radius, then debris count. A radius of 0 adds no ExplodeRigidBodies,
		// so the blood, chicken and head blasts push nothing.
		flSystem.explodeEnemy = Blast("ExplodeEnemy", 15, 6);
		flSystem.explodeRPG = Blast("ExplodeRPG", 10, 4);
		flSystem.airraidExplosion = Blast("AirraidExplosion", 20, 6);
		flSystem.explodeMinefield = Blast("ExplodeMinefield", 10, 4);
		flSystem.bloodBlastPrefab = Blast("BloodBlast", 0, 3);
		flSystem.chickenExplodePrefab = Blast("ChickenExplode", 0, 4);
		flSystem.headExplodePrefab = Blast("HeadExplode", 0, 3);
		// The arguments after the weapons are hp, runSpeed, attackDistance, attackStopDistance and
		// pathAttackStartDistance. The object is named with "FBX" removed, e.g. "EnemyOfficer".
		flSystem.enemyPrefabAK47 = Enemy(EnemyType.AK47, "EnemyOfficerFBX", "Famas", "AK47", 100, 6, 15, 8, 40);
		flSystem.enemyPrefabRPG = Enemy(EnemyType.RPG, "EnemyCommandoFBX", "RPG", "RPG", 120, 5, 20, 15, 50);
		flSystem.enemyPrefabExploder = Enemy(EnemyType.Exploder, "EnemyGruntFBX", "Pistol", "Pistol", 80, 7, 0, 10, 25);
		flSystem.rocketPrefab = Rocket();
		flSystem.radioTargetPrefab = Shape("RadioTarget", null, Vector3.zero);
		Anim(flSystem.radioTargetPrefab, "RadioTargetAcquired", 1, false);
		Engine.MakePrefab(flSystem.radioTargetPrefab);
		// The empty root carries the fade from 4.5 to 5 s, and the bomber is a child 20 up with a
		// fly-by of 4 s.
		flSystem.airsupportPrefab = Node("AirSupport", null);
		Fade(flSystem.airsupportPrefab, 4.5f, 5);
		Add<BomberScript>(Aircraft("Bomber", flSystem.airsupportPrefab, V(0, 20, 0), 4));
		Engine.MakePrefab(flSystem.airsupportPrefab);
		flSystem.winSequencePrefab = WinSequence();
		flSystem.messagePrefab = Node("Message", null);
		Add<MessageScript>(flSystem.messagePrefab).skin = skin;
		Engine.MakePrefab(flSystem.messagePrefab);
		flSystem.bootcampPrefab = Node("Bootcamp", null);
		Add<BootcampScript>(flSystem.bootcampPrefab);
		Engine.MakePrefab(flSystem.bootcampPrefab);
		flSystem.ingameMenuPrefab = Node("IngameMenu", null);
		Menu(flSystem.ingameMenuPrefab, skin, persistent);
		Engine.MakePrefab(flSystem.ingameMenuPrefab);

		FLHUD hud = Add<FLHUD>(system);
		hud.skin = skin;
		hud.hudTexture = Tex("hud");
		hud.bucketTexture = Tex("bucket");
		hud.damageTexture = Tex("damage");
		hud.endTexture = Tex("end");
		hud.townHallTransform = townHall.transform;
		hud.tentTransform = tent.transform;
		Add<ScoreSystem>(system);
		Add<WaveSpawner>(system);
		// One named ParticleEmitter node per effect under System.
		foreach (string emitter in new string[] { "BulletGroundImpact", "BulletBloodImpact", "BulletWallImpact", "FootStepDust", "ShellEmitter" })
			Add<ParticleEmitter>(Node(emitter, system));
		Add<AudioSource>(Node("Environment Sound", system)).loop = true;
	}

	static Vector3 V(float x, float y, float z)
	{
		return new Vector3(x, y, z);
	}

	static GameObject Node(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = Node(name, parent);
		go.transform.localPosition = localPosition;
		return go;
	}

	// a node with a mesh renderer
	static GameObject Shape(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = Node(name, parent, localPosition);
		Add<MeshRenderer>(go);
		return go;
	}

	/// <summary>
	/// The box collider is sized around the node's own position, so its centre is localPosition.
	/// </summary>
	static BoxCollider Box(string name, GameObject parent, Vector3 localPosition, Vector3 size)
	{
		BoxCollider box = Add<BoxCollider>(Shape(name, parent, localPosition));
		box.size = size;
		return box;
	}

	// a solid block of the level (layer 8) standing on localPosition
	static void Building(string name, GameObject parent, Vector3 localPosition, Vector3 size)
	{
		// localPosition is the bottom centre. A 12 x 6 x 10 house at y 0 gets its box centre at y
		// 3.
		Box(name, parent, localPosition + V(0, size.y / 2, 0), size).gameObject.layer = 8;
	}

	static Mesh NamedMesh(string name)
	{
		Mesh mesh = new Mesh();
		mesh.name = name;
		return mesh;
	}

	static void Clip(Animation animation, string name, float length, WrapMode wrapMode)
	{
		// The wrap mode is set before AddClip because the AnimationState copies the clip's
		// wrapMode when it is made. AddClip under an existing name replaces that state's clip.
		AnimationClip clip = new AnimationClip(name, length);
		clip.wrapMode = wrapMode;
		animation.AddClip(clip, name);
	}

	// an Animation with a default clip
	static Animation Anim(GameObject go, string clipName, float length, bool playAutomatically)
	{
		Animation animation = Add<Animation>(go);
		Clip(animation, clipName, length, WrapMode.Once);
		// The default clip lets Animation.Play() with no name find this state, and OnWake plays it
		// when playAutomatically is true.
		animation.clip = animation[clipName].clip;
		animation.playAutomatically = playAutomatically;
		return animation;
	}

	static void Fade(GameObject go, float startFade, float endFade)
	{
		FadeOutPrefab fade = Add<FadeOutPrefab>(go);
		fade.startFade = startFade;
		fade.endFade = endFade;
	}

	// a person's upright controller, feet at the transform
	static void Controller(GameObject go)
	{
		CharacterController controller = Add<CharacterController>(go);
		controller.center = V(0, 1.15f, 0);
		controller.height = 2.3f;
		controller.radius = 0.4f;
	}

	// a person's FBX node: the clips of its weapons, hits and deaths (no default clip), the armature with
	// the hand and an attach node per weapon
	static GameObject Character(GameObject owner, string name, string[] animationWeapons, string[] weapons)
	{
		GameObject model = Node(name, owner);
		Animation animation = Add<Animation>(model);
		foreach (string weapon in animationWeapons)
			for (int i = 0; i < moves.Length; i++) Clip(animation, weapon + moves[i], moveLengths[i], WrapMode.Default);
		foreach (string clip in hitsAndDeaths) Clip(animation, clip, clip.StartsWith("Die") ? 1.6f : 0.4f, WrapMode.Default);
		GameObject armature = Node("PlayerArmature", model);
		GameObject bone = armature;
		// bone is reassigned on each pass, so each bone becomes the child of the one made before
		// it.
		for (int i = 0; i < bones.Length; i++) bone = Node(bones[i], bone, boneOffsets[i]);
		// The attach nodes hang from the armature, not from hand_L, at the offset that matches the
		// end of the chain.
		foreach (string weapon in weapons) Node(weapon + "AttachNode", armature, hand);
		return model;
	}

	// <name>_FBX/<name> under its owner with the nodes the weapon scripts look up
	static void Gun(GameObject owner, string name, int layer)
	{
		GameObject fbx = Node(name + "_FBX", owner);
		GameObject gun = Shape(name, fbx, hand);
		bool rpg = name == "RPG";
		// A Radio gets no shell emitter, nozzle or blast.
		if (name != "Radio")
		{
			if (!rpg) Node(name + "ShellEmitter", gun, V(0.05f, 0.1f, 0.1f));
			// The RPG's nozzle and blast sit further out (0.9 and 0.95) than other guns' (0.5 and
			// 0.55), and it has no shell emitter.
			Node(name + "Nozzle", gun, V(0, 0.1f, rpg ? 0.9f : 0.5f));
			Shape(name + "Blast", gun, V(0, 0.1f, rpg ? 0.95f : 0.55f));
		}
		if (rpg)
		{
			Anim(gun, "RPGIdle", 1, false);
			Anim(Shape("RPGCapBack", gun, V(0, 0.1f, -0.6f)), "RPGCapBackOpen", 0.5f, false);
			Anim(Shape("RPGCapFront", gun, V(0, 0.1f, 0.8f)), "RPGCapFrontOpen", 0.5f, false);
			Anim(Shape("RPGGliders", gun, V(0, 0.1f, 0.6f)), "RPGGlidersOpen", 0.5f, false);
		}
		if (name == "Minigun")
		{
			Animation barrel = Add<Animation>(Shape("Minigun_barrel", gun, V(0, 0.1f, 0.3f)));
			// The start and stop clips play once, while shoot loops every 0.1 s.
			Clip(barrel, "start", 0.357f, WrapMode.Once);
			Clip(barrel, "shoot", 0.1f, WrapMode.Loop);
			Clip(barrel, "stop", 0.533f, WrapMode.Once);
		}
		// This is set last, after every child exists under fbx.
		Utils.setLayer(fbx, layer);
	}

	static GameObject Enemy(EnemyType type, string fbx, string animationWeapon, string weapon, int hp, int runSpeed, int attackDistance, int attackStopDistance, int noticeDistance)
	{
		string name = fbx.Replace("FBX", "");
		GameObject go = Node(name, null);
		go.tag = "Enemy";
		Controller(go);
		EnemyScript enemy = Add<EnemyScript>(go);
		enemy.enemyType = type;
		enemy.maxHP = hp;
		enemy.runSpeed = runSpeed;
		enemy.attackDistance = attackDistance;
		enemy.attackStopDistance = attackStopDistance;
		enemy.pathAttackStartDistance = noticeDistance;
		enemy.headlessMesh = NamedMesh(name + "Headless");
		enemy.skinDiffuse0 = Tex(name + "-diffuse0");
		enemy.skinDiffuse1 = Tex(name + "-diffuse1");
		enemy.skinDiffuse2 = Tex(name + "-diffuse2");
		enemy.skinDiffuse3 = Tex(name + "-diffuse3");
		Add<ThirdPersonPlayerAnimation>(go);
		// The enemy animates one weapon's clips and gets one attach node. The Mesh node hangs
		// under the FBX model node.
		GameObject mesh = Node(name + "Mesh", Character(go, fbx, new string[] { animationWeapon }, new string[] { weapon }));
		Add<SkinnedMeshRenderer>(mesh).sharedMesh = NamedMesh(name);
		Anim(mesh, "FadeOut", 2, false);
		// The gun hangs from the enemy root, beside the model and not inside it.
		Gun(go, weapon, 0);
		Engine.MakePrefab(go);
		return go;
	}

	// nodes "x z TYPE [data [data2]]", each facing the next
	static void AddWavePath(GameObject root, int id, EnemyType type, params string[] nodes)
	{
		GameObject path = Node("" + id, root);
		Add<WavePath>(path).enemyType = type;
		Transform previous = null;
		for (int i = 0; i < nodes.Length; i++)
		{
			// Words are split on single spaces, so a doubled space yields an empty word that
			// float.Parse rejects.
			string[] words = nodes[i].Split(' ');
			GameObject node = Node("Node" + (i + 1), path, V(Number(words[0]), 0, Number(words[1])));
			WaveNode waveNode = Add<WaveNode>(node);
			// Enum.Parse is case-sensitive and throws on a name that BehaviourType lacks.
			waveNode.nodeType = (BehaviourType)Enum.Parse(typeof(BehaviourType), words[2]);
			// The cast truncates, so "2.9" would give 2.
			if (words.Length > 3) waveNode.data = (int)Number(words[3]);
			if (words.Length > 4) waveNode.data2 = (int)Number(words[4]);
			if (previous != null)
			{
				// Each node turns the one before it to face itself, then copies that rotation. The
				// last node faces along the final segment, and the first gets its rotation only
				// once the second exists.
				previous.rotation = Quaternion.LookRotation(node.transform.position - previous.position);
				node.transform.rotation = previous.rotation;
			}
			previous = node.transform;
		}
	}

	static float Number(string text)
	{
		// The invariant culture keeps '.' as the decimal point and '-' as the sign whatever the
		// system locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static GameObject Pickup(string name, PickupType type)
	{
		GameObject go = Node(name, null);
		go.tag = "Pickup";
		Add<PickupScript>(go).pickupType = type;
		Add<BoxCollider>(go).size = V(1.5f, 1.5f, 1.5f);
		Add<Rigidbody>(go);
		Shape("Mesh", go, Vector3.zero);
		// The parachute sits 3 above the crate, with a 1 s fold clip that waits to be played.
		Anim(Shape("PickupParachute", go, V(0, 0, 3)), "PickupParachuteFold", 1, false);
		Engine.MakePrefab(go);
		return go;
	}

	// an explosion or splatter: pushes rigidbodies within radius (when > 0), debris that fades, then gone
	static GameObject Blast(string name, float radius, int debris)
	{
		GameObject go = Node(name, null);
		Add<ParticleEmitter>(go);
		if (radius > 0)
		{
			ExplodeRigidBodies explode = Add<ExplodeRigidBodies>(go);
			explode.radius = radius;
			explode.power = 300;
		}
		Fade(go, 3, 4);
		// The debris are spread evenly around the vertical axis. With 6 pieces they sit every 60°,
		// each at (0.5,0.5,0) rotated. They fade over 2..3 s, before the root's 3..4 s.
		for (int i = 0; i < debris; i++) Fade(Shape("Debris" + (i + 1), go, Quaternion.Euler(0, i * 360f / debris, 0) * V(0.5f, 0.5f, 0)), 2, 3);
		Engine.MakePrefab(go);
		return go;
	}

	// an aircraft with a fly-by animation playing at once and a turning propeller
	static GameObject Aircraft(string name, GameObject parent, Vector3 localPosition, float flyBy)
	{
		GameObject go = Shape(name, parent, localPosition);
		Anim(go, name + "FlyBy", flyBy, true);
		// The propeller sits 2.5 ahead and spins about its forward axis at 1440 degrees per
		// second.
		PropellerRotate propeller = Add<PropellerRotate>(Shape("Propeller", go, V(0, 0, 2.5f)));
		propeller.rotationAxis = Vector3.forward;
		propeller.angleRotationSpeed = 1440;
		return go;
	}

	static GameObject Rocket()
	{
		GameObject go = Shape("Rocket", null, Vector3.zero);
		Add<RocketScript>(go);
		// With no gravity, the constant relative force of 60 along local z drives the rocket
		// straight ahead. The fade ends it after 10 s.
		Add<Rigidbody>(go).useGravity = false;
		Add<ConstantForce>(go).relativeForce = V(0, 0, 60);
		Add<BoxCollider>(go).size = V(0.2f, 0.2f, 0.5f);
		Fade(go, 9, 10);
		Engine.MakePrefab(go);
		return go;
	}

	// over the town: a camera looking at the town hall's door while the sequence plays
	static GameObject WinSequence()
	{
		GameObject go = Node("WinSequence", null);
		Anim(go, "WinSequence", 5, true);
		GameObject camera = MainCamera(go);
		// The camera sits at (15,10,-25) from the sequence root and is aimed by CameraScript at
		// the child LookTarget (-20,2,0). The sequence clip lasts 5 s and plays on wake.
		camera.transform.localPosition = V(15, 10, -25);
		Add<CameraScript>(camera).target = Node("LookTarget", go, V(-20, 2, 0)).transform;
		Engine.MakePrefab(go);
		return go;
	}
}
