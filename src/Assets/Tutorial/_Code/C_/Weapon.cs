/*
 * Holds one weapon's ammo, damage and timing values and runs its firing state machine. Update
 * calls whichever method updateFunc points to; that method returns a WeaponState to the caller and
 * may repoint updateFunc, which starts at UpdateIdle. Timing is kept in the static nextState, a
 * game time before which the waiting states return NOCHANGE, and every Weapon instance shares it.
 * InitTransforms must run once before SetShowWeapon, because it finds weaponNode.
 */
using System;

public enum WeaponState { NOCHANGE, IDLE, SHOOT, RELOAD, EMPTY, START, STOP };

public delegate WeaponState UpdateFuncName();

[Serializable]
public class Weapon {

	public string name;
	public bool collected;
	
	public float firetime;		//Time before next possible shot
	public float reloadtime;	//Time before next possible reload. This is also the animation time for a reload.
	public int ammo;			//Total amount of ammo.
	public int maxAmmo;			//Maximum amount of total ammo.
	public int clipAmmo;		//Number of bullets in clip.
	public int clipSize;		//Number of bullets in a clip/magazine.
	public int bulletDamage;	//Damage of one bullets, used in fire state.
	public int headshotDamage;	//Headshot damage.
	public int bucketScore;
	public int headshotBucketScore;
	public float errorPerShot;

	public UnityEngine.Transform emitterNode;
	public UnityEngine.Transform blastNode;
	public UnityEngine.Transform nozzleNode;
	public UnityEngine.Transform weaponNode;
	

	protected UpdateFuncName updateFunc;

	public Weapon (string name, bool collected, float firetime, float reloadtime, int ammo, int maxAmmo, int clipAmmo, int clipSize, int bulletDamage, int headshotDamage, int bucketScore, int headshotBucketScore, float errorPerShot)
	{
		updateFunc = new UpdateFuncName(UpdateIdle);

		this.name = name; 

		this.collected = collected;
		this.firetime = firetime;
		this.reloadtime = reloadtime;
		
		this.ammo = ammo;
		this.maxAmmo = maxAmmo;
		this.clipAmmo = clipAmmo;
		this.clipSize = clipSize;
		
		this.bulletDamage = bulletDamage;
		this.headshotDamage = headshotDamage;
		this.bucketScore = bucketScore;
		this.headshotBucketScore = headshotBucketScore;
		
		this.errorPerShot = errorPerShot;
	}

	
	public static float nextState = 0f;

	public virtual void InitTransforms (UnityEngine.Transform transform, UnityEngine.Transform armature)
	{
		string attachNodeName = name+"AttachNode";
		UnityEngine.Transform attachNode = armature.Find(attachNodeName);
		if (!attachNode) 
			throw new System.Exception("Couldn't find attachnode: "+attachNodeName+"!");
		UnityEngine.Transform hand = armature.Find("master/spinebase/spine.top/Shoulder_L/arm.upper_L/arm.lower_L/hand_L");
		if (!hand) 
			throw new System.Exception("Couldn't find right hand!");
		
		string weaponNodeName = name+"_FBX/"+name;
		
		weaponNode = Utils.localFind(transform, weaponNodeName);
		if (!weaponNode) 
			throw new System.Exception("WeaponNode "+weaponNodeName+" missing");
		
		if (weaponNode){
			// The weapon node moves under the hand and takes the attach node's placement; its
			// import container and the attach node are then destroyed.
			weaponNode.parent = hand;
			Utils.SetTransform(weaponNode, attachNode);
			
			UnityEngine.GameObject.Destroy(Utils.localFind(transform, name+"_FBX").gameObject); //Clean up!
			
			emitterNode = weaponNode.Find(name+"ShellEmitter");
			nozzleNode = weaponNode.Find(name+"Nozzle");
			blastNode = weaponNode.Find(name+"Blast");
			// The blast node stays hidden as a template that InstantiateBlastObject copies.
			if (blastNode)
				Utils.setRender(blastNode, false);
		}	
		
		UnityEngine.Object.Destroy(attachNode.gameObject);
		
		SetShowWeapon(false);
	}

	public virtual void SetShowWeapon (bool toggle)
	{
		if (weaponNode.renderer)
			weaponNode.renderer.enabled = toggle;
	}

	public UnityEngine.GameObject InstantiateBlastObject() {
		UnityEngine.GameObject instance = null;
		if (blastNode) {
			instance = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(blastNode.gameObject, blastNode.position, blastNode.rotation);
			// Gives each copy a random whole-degree yaw from 0 to 89.
			instance.transform.Rotate(new UnityEngine.Vector3(0,UnityEngine.Random.Range(0,90),0));
			Utils.setRender(instance.transform, true);
		}
		return instance;
	}

	//State = Fire --> revert to Idle state
	public void ResetState ()
	{
		updateFunc = new UpdateFuncName(UpdateIdle);
	}

	public WeaponState Update ()
	{
		return updateFunc();
	}
	
	public virtual WeaponState DoButtonDown ()
	{
		// With updateFunc left at UpdateIdle, a held button does not refire; each shot needs a new
		// press.
		if (CanShoot ()) {
			Shoot ();
			nextState = UnityEngine.Time.time + firetime;
			return WeaponState.SHOOT;
		} 
		else if (CanReload ()) {
			UpdateReload ();
			return WeaponState.RELOAD;
		}
		else {
			// Empty with nothing to reload, so only the 0.5 s lockout from UpdateClick applies.
			UpdateClick ();
			return WeaponState.EMPTY;
		}
	}

	public WeaponState UpdateIdle ()
	{
		// Until nextState passes, shots, reloads and clicks are all held back.
		if (nextState > UnityEngine.Time.time)
			return WeaponState.NOCHANGE;
		
		if (Utils.ShootButtonDown ())
			return DoButtonDown();
		
		if (Utils.ReloadButtonDown () && CanReload ())
		{
			UpdateReload ();
			return WeaponState.RELOAD;
		}
		
		return WeaponState.NOCHANGE;
	}

	public void UpdateReload ()
	{
		Reload (); //Never sets the WeaponState.EMPTY since we want the user to agressively reload...
		nextState = UnityEngine.Time.time + reloadtime;
	}

	public void UpdateClick ()
	{
		nextState = UnityEngine.Time.time + 0.5f; //You can not shoot for 0.5s to simulate the empty.
	}

	public bool CanShoot ()
	{
		return clipAmmo > 0;
	}
	
	public bool CanReload ()
	{
		// maxAmmo 0 means an endless reserve. Otherwise reserve ammo is needed, and a full clip,
		// e.g. 30 of 30, never reloads.
		return (maxAmmo == 0 || ammo > 0) && clipAmmo != clipSize;
	}

	public bool IsEmpty ()
	{
		// Never true with an endless reserve.
		return maxAmmo != 0 && ammo == 0 && clipAmmo == 0;
	}
	
	public void Shoot ()
	{
		--clipAmmo;
	}
	
	public void Reload ()
	{
		if (maxAmmo != 0){
			// Takes what fits from the reserve; e.g. a clip of 12 of 30 with 10 in reserve becomes
			// 22, leaving a reserve of 0.
			int reloadedAmmo = UnityEngine.Mathf.Min(clipSize - clipAmmo, ammo);
			clipAmmo += reloadedAmmo;
			ammo -= reloadedAmmo;
		}
		else{
			// An endless reserve refills the clip without spending ammo.
			clipAmmo = clipSize;
		}
	}

	public string GetName ()
	{
		return name;
	}
	
	
	public float GetFireTime ()
	{
		return firetime;
	}
	
	public float GetReloadTime ()
	{
		return reloadtime;
	}
	
	public int GetMaxAmmo ()
	{
		return maxAmmo;
	}
	
	public int GetAmmo ()
	{
		return ammo;
	}
	
	public int GetClipAmmo ()
	{
		return clipAmmo;
	}
	
	public int GetClipSize ()
	{
		return clipSize;
	}
	
	public int GetBulletDamage ()
	{
		return bulletDamage;
	}
	
	public int GetHeadshotDamage ()
	{
		return headshotDamage;
	}
	
	
	public bool IsCollected ()
	{
		return collected;
	}
	
	public void SetClipAmmo (int ammo)
	{
		clipAmmo = ammo;
	}
	
	public void AddAmmo (int ammo)
	{
		// Clamps the reserve at maxAmmo; e.g. 90 plus 20 with a cap of 100 gives 100.
		this.ammo = UnityEngine.Mathf.Min (this.ammo + ammo, maxAmmo);
	}

}
