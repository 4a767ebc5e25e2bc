/*
 * Several CameraScript components on one camera form a sequence. Only the first in component order
 * runs; it applies its action each frame until its timer runs out, then enables the next one and
 * destroys itself. Start rejects a missing camera, and a missing target for actions that need one.
 */
using UnityEngine;

public enum CameraAction { LookAtTarget, MoveToTarget, Translate, Rotate, MoveToTransformVector };

[System.Serializable]
public class CameraScript : MonoBehaviour {
	public CameraAction action = CameraAction.LookAtTarget;
	public Transform target;
	
	public float transformSpeed = 1.0f;
	public float timer = 10.0f;
	public Vector3 transformVector = Vector3.forward;
	
	public void Start () {
		if(!camera)
			throw new System.Exception("No camera attached!");
		
		if(action == CameraAction.LookAtTarget || action == CameraAction.MoveToTarget)
			if(!target)
				throw new System.Exception("No lookat target defined");
		
		Component[] scripts = gameObject.GetComponents(typeof(CameraScript));
		
		// Components after the first disable themselves and wait to be enabled in turn.
		if(scripts[0] != this)
			enabled = false;
	}
	
	public void Update ()
	{
		if(timer > 0){
			timer -= Time.deltaTime;
			
			switch(action){
			case CameraAction.LookAtTarget:
				transform.LookAt(target);
				break;
			case CameraAction.MoveToTarget:
				Vector3 dir = target.position - transform.position; 
				transform.Translate(dir.normalized * Time.deltaTime*transformSpeed, Space.World);
				break;
			case CameraAction.Translate:
				transform.Translate(transformVector * Time.deltaTime * transformSpeed);
				break;
			case CameraAction.Rotate:
				transform.Rotate(transformVector, Time.deltaTime * transformSpeed);
				break;
			case CameraAction.MoveToTransformVector:
				// Here transformVector is a world position; the camera moves toward it at
				// transformSpeed units per second for as long as the timer runs.
				Vector3 toTransformVector = transformVector - transform.position; 
				transform.Translate(toTransformVector.normalized * Time.deltaTime*transformSpeed, Space.World);
				break;
			}
		} else {
			// This component is still at index 0 here, so index 1 is the next one in the sequence.
			Component[] scripts = gameObject.GetComponents(typeof(CameraScript));
			if(scripts.Length > 1)
				(scripts[1] as CameraScript).enabled = true;
				
			Destroy (this); // destroy this component
		}
	}
}
