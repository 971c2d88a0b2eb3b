/*
 * Keeps this object at the target's position plus a fixed offset each frame.
 */
using UnityEngine;

public class FollowTargetTitle : MonoBehaviour {
	
	public Transform target;
	
	public Vector3 offset = new Vector3(0, 0, 0);

	void LateUpdate(){
		//Set the position
		transform.position = new Vector3(target.position.x, target.position.y, target.position.z) + offset;
	}
}
