/*
 * Spins its object's local rotation about a chosen axis every frame.
 */
using UnityEngine;
using System;

[Serializable]
public class PropellerRotate : MonoBehaviour
{
	public Vector3 rotationAxis;
	public float angleOffset;
	public float angleRotationSpeed;
	
	public PropellerRotate()
	{
		rotationAxis = Vector3.up;
		angleOffset = 0;
		angleRotationSpeed = 0;
	}
	
	
	public void LateUpdate()
	{
		// The angle in degrees comes from absolute time rather than being accumulated. For
		// example, speed 90 and offset 10 at t=2 give 190.
		transform.localRotation = Quaternion.AngleAxis(angleRotationSpeed * Time.time + angleOffset, rotationAxis);
	}
}
