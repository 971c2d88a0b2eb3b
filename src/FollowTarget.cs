/*
 * Moves the camera with its target in LateUpdate, after the target has moved this frame, and eases
 * the rotation toward the target's. In normal mode it follows only x and z and keeps its own
 * height. It also tilts by twice the target's roll. In ragdoll mode it follows the full position
 * and eases pitch back to zero.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	[HideInInspector]
	public Transform target;
	[HideInInspector]
	public bool isRagDoll;
	[HideInInspector]
	public bool isJumping;
	[HideInInspector]
	public bool isWheelie;

	float rotationDamping = 3.0f;

	float wantedRotationAngleY;
	float currentRotationAngleY;
	float wantedRotationAngleZ;
	float currentRotationAngleZ;
	float wantedRotationAngleX;
	float currentRotationAngleX;
	Quaternion currentRotation;

	public Vector3 offset = Vector3.zero;

	void LateUpdate ()
	{
		// target must be set before the first frame, since both branches read it.
		if (!isRagDoll) {
			//Rigid body player

			//Set the position
			transform.position = new Vector3 (target.position.x, transform.position.y, target.position.z) + offset;

			//Reset rotation Y
			wantedRotationAngleY = target.eulerAngles.y;
			currentRotationAngleY = transform.eulerAngles.y;

			//Rotate Z
			wantedRotationAngleZ = target.eulerAngles.z * 2;
			// Doubling exaggerates the lean: a target roll of 10 degrees makes the camera aim for
			// 20.
			currentRotationAngleZ = transform.eulerAngles.z;

			//Reset the angles
			currentRotationAngleY = Mathf.LerpAngle (currentRotationAngleY, wantedRotationAngleY, rotationDamping * Time.deltaTime);
			// LerpAngle takes the short way around, so 350 toward 10 passes through 0. With
			// damping 3 at 60 fps, t is about 0.05, so about 5% of the gap closes each frame.
			currentRotationAngleZ = Mathf.LerpAngle (currentRotationAngleZ, wantedRotationAngleZ, rotationDamping * Time.deltaTime);
			currentRotation = Quaternion.Euler (transform.eulerAngles.x, currentRotationAngleY, currentRotationAngleZ);
			transform.rotation = currentRotation;
		} else {
			//RAGDOLL PLAYER

			//Set the position
			transform.position = new Vector3 (target.position.x, target.position.y, target.position.z) + offset;
			
			//Set rotation X to 0 
			wantedRotationAngleX = 0;
			// Pitch eases back to level, so a tumbling ragdoll does not flip the view upside down.
			currentRotationAngleX = transform.eulerAngles.x;
			
			//Rotate Y
			wantedRotationAngleY = target.eulerAngles.y;
			currentRotationAngleY = transform.eulerAngles.y;
			
			//Rotate Z
			wantedRotationAngleZ = target.eulerAngles.z;
			currentRotationAngleZ = transform.eulerAngles.z;
			
			//Reset the angles
			currentRotationAngleX = Mathf.LerpAngle (currentRotationAngleX, wantedRotationAngleX, rotationDamping * Time.deltaTime);
			currentRotationAngleY = Mathf.LerpAngle (currentRotationAngleY, wantedRotationAngleY, rotationDamping * Time.deltaTime);
			currentRotationAngleZ = Mathf.LerpAngle (currentRotationAngleZ, wantedRotationAngleZ, rotationDamping * Time.deltaTime);
			currentRotation = Quaternion.Euler (currentRotationAngleX, currentRotationAngleY, currentRotationAngleZ);
			transform.rotation = currentRotation;
		}
	}
}
