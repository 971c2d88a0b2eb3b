/*
 * Awake exposes this Canvas as a static instance, and SetRearMirroBorder points it at the camera
 * tagged RearMirrorCamera.
 */
using UnityEngine;

[RequireComponent (typeof(Canvas))]

public class SecondCameraCanvas : MonoBehaviour {

	private Canvas canvas;

	public static SecondCameraCanvas instance;

	void Awake(){
		instance = this;
		canvas = gameObject.GetComponent<Canvas> ();
	}

	public void SetRearMirroBorder(){

		Camera rearMirrorCamera = GameObject.FindGameObjectWithTag ("RearMirrorCamera").GetComponent<Camera>();
		canvas.worldCamera = rearMirrorCamera;

	}
}
