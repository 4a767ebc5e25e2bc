/*
 * Fades the material alpha of every child mesh renderer linearly, from 1 at startFade seconds to 0
 * at endFade, then destroys the object.
 */
using UnityEngine;

[System.Serializable]
public class FadeOutPrefab : MonoBehaviour {
	public float startFade = 3.0f;
	public float endFade = 4.0f;
	
	private float startTime = 0;
	
	public void Start() {
		startTime = Time.time;
	}
	
	public void Update () {
		float delta = Time.time - startTime;
		
		if (delta > startFade) {
			if (delta > endFade) {
				Destroy(gameObject);
			} else {
				// For example, at 3.5 s with the defaults: 1 - 0.5/1 = 0.5.
				float transparency = 1 - (delta - startFade)/(endFade - startFade);
				Component[] children = gameObject.GetComponentsInChildren(typeof(MeshRenderer));

				foreach (Component c in children) {
					Color color = c.renderer.material.color;
					color.a = transparency;
					c.renderer.material.color = color;
				}
			}
		}
	}
}
