/*
 * Copies a vehicle prefab's name and BikeControl stats into public fields at Awake for a shop
 * screen to show, and unlocks it from saved data unless the Inspector flag already does.
 */
using UnityEngine;

public class CarToBuy : MonoBehaviour {

	public GameObject objCar;

	private BikeControl carControl;

	[HideInInspector]
	public string carName;
	[HideInInspector]
	public float speed;
	[HideInInspector]
	public float handling;
	[HideInInspector]
	public float braking;

	public int price;
	public bool unlocked;

	void Awake () {

		carControl = objCar.GetComponent<BikeControl> ();

		carName = objCar.name;
		speed = carControl.maxSpeed;
		handling = carControl.xSpeed;
		braking = carControl.brakeStep;

		if (!unlocked) {
			unlocked = GameData.GetCarUnloked (carName);
		}

	}
}
