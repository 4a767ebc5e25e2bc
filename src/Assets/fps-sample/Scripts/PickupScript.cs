/*
 * Pickup that drops until it lands and then floats. Awake requires a collider, a rigidbody and a
 * "Mesh" child. The first collision with a Terrain-tagged object while dropping puts the rigidbody
 * to sleep, ends the drop and plays then removes any "PickupParachute" child. From then on,
 * LateUpdate spins and bobs the mesh.
 */
using UnityEngine;

[System.Serializable]
public class PickupScript : MonoBehaviour
{
	public PickupType pickupType = PickupType.Ammo;

	public float rotateSpeed = 100;
	public float bobAmplitude = 2;
	public float bobSpeed = 10;

	private bool isDropping = true;
	private Transform meshNode;

	public void Awake() {
		if(!collider) throw new System.Exception("pickup script doesn't have a collider!");
		if(!rigidbody) throw new System.Exception("pickup script doesn't have a rigidbody!");
		meshNode = transform.Find("Mesh");
		if(!meshNode) throw new System.Exception("Couldn't find mesh node!");
	}

	public void OnCollisionEnter(Collision collision) {
		GameObject obj = collision.gameObject;
		if(obj && obj.tag == "Terrain" && isDropping) {
			// Sleeping stops the body from bouncing or rolling after it lands.
			rigidbody.Sleep();
			isDropping = false;

			Transform go = transform.Find("PickupParachute");	
			if(go) {
				if(go.renderer) {

					//Dodgy hack, but animation on shared material didn't work for some reason
					MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
					// A fresh material carrying the same texture and colour gives this parachute
					// its own instance to animate.
					Material material = new Material(Shader.Find("Transparent/Diffuse"));

					material.mainTexture = meshRenderer.material.mainTexture;
					material.color = meshRenderer.material.color;

					meshRenderer.material = material;
				}

				if(go.animation) go.animation.Play();
				// Removed one second after its animation starts.
				Destroy(go.gameObject, 1);
			}
		}
	} 

	public void LateUpdate() {


		if(!isDropping) {
			meshNode.Rotate(Vector3.forward, Time.deltaTime * rotateSpeed);
			// With amplitude 2 and speed 10, local z swings between -2 and 2, with one cycle every
			// 2π/10 ≈ 0.63 s.
			float pos = (bobAmplitude * Mathf.Sin(Time.time * bobSpeed));
			Vector3 localPos = meshNode.localPosition;
			localPos.z = pos;
			meshNode.localPosition = localPos;
		}
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor, so new pickups get the
	/// tag automatically.
	/// </summary>
	public void Reset() {
		gameObject.tag = "Pickup";
	}
} 
