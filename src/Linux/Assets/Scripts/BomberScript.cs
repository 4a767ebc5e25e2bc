/*
 * On start it adds events to the animation clip: three DropBomb calls just before frame 107 at 30
 * fps, and a Vanish at clip end. Each DropBomb raycasts straight down and spawns an explosion with
 * splash damage at the hit point.
 */
using UnityEngine;

[System.Serializable]
public class BomberScript : MonoBehaviour {
	public void Start () {
		if (animation.clip.events.Length > 0) return; // the clip is shared: an earlier bomber has added the events
		AnimationEvent aevent;
		
		// 107/30 is about 3.567 s, so bombs drop near 3.467, 3.517 and 3.567 s.
		float time = 107.0f/30.0f;
		foreach (float e in new float[] {time-0.10f,time-0.05f,time}) {
			aevent = new AnimationEvent();
			aevent.time = e;
			aevent.functionName = "DropBomb";
			animation.clip.AddEvent(aevent);
		}
		
		aevent = new AnimationEvent();
		aevent.time = animation.clip.length;
		aevent.functionName = "Vanish";
		animation.clip.AddEvent(aevent);
	}

	public float bombRadius = 20;
	public int bombDamage = 1000;
	public void DropBomb() {
		RaycastHit hit;
		if (Physics.Raycast (transform.position, new Vector3(0,-1,0), out hit)) {
			FLSystem.GetInstance().SpawnAirraidExplosion(hit.point, Quaternion.identity);		
		 	FLSystem.ApplySplashDamage(hit.point, bombRadius, bombDamage, bombDamage, FLSystem.DMG_SPLASH_RADIO);
		}
	}

	public void Vanish() {
		Destroy(gameObject);
	}
}
