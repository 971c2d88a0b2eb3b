/*
 * Runs a player motorbike on top of the CarControl base. Awake converts the speed settings from
 * km/h to m/s and spawns a hidden driver ragdoll. Init finds the on-screen buttons by name for
 * either tilt or touch control. Update reads input every frame and refreshes sound, the HUD and
 * wheelie availability every tenth frame. A hit on a Car or Obstacle hands the camera to the
 * ragdoll and ends the game. Wheelie state is shared with the camera's FollowTarget and swaps the
 * lateral speed between two values.
 */
using UnityEngine;
using UnityEngine.UI;

public class BikeControl : CarControl {
	public static BikeControl instance;

	protected ControlButton wheelieButton;
	protected Button wheelieButtonUI;

	[HideInInspector]
	public bool isWheelieActive = false;
	/// <summary>
	/// Captured after the tilt doubling in Awake, so Wheelie(false) restores the control-specific
	/// lateral speed.
	/// </summary>
	private float xSpeedOriginal;

	public bool isCrossBike = false;

	Animator animator;

	private float rotationSteeringY = 5f;
	private float rotationWheelieX = 25f;

	/// <summary>
	/// Set in km/h and converted in Awake: 80 / 3.6 is about 22.2 m/s.
	/// </summary>
	private float minSpeedToWheelie = 80f;
	private float xSpeedOnWheelie = 1f;
	private float rotationSpeedWheelie = 10f;

	void Awake () {
		instance = this;

		controlType = GameData.GetControlType ();

		// Dividing by 3.6 turns km/h into m/s, for example a maxSpeed of 180 becomes 50.
		minSpeed /= 3.6f;
		maxSpeed /= 3.6f;
		turboSpeedBoost /= 3.6f;
		maxSpeedWithTurbo /= 3.6f;

		minSpeedToWheelie /= 3.6f;

		rigidbodyObj = gameObject.GetComponent <Rigidbody>();
		// These thresholds pick the music tier, for example a maxSpeed of 50 m/s gives 25 for
		// medium and about 33.3 for high.
		mediumSpeed = maxSpeed/2;
		highSpeed = (maxSpeed/3)*2;

		speed = new Vector3 (0f, 0f, mediumSpeed);
		rotationSpeed = 3f;
		rotationAngleZ = 3f;
		rotationAngleY = 3f;
		rotationSteeringY = 10f;

		// Tilt input covers the full range of acceleration.x, and both lateral speeds are doubled
		// for it.
		if (controlType == CarControl.ControlType.Tilt) {
			xSpeed *= 2;
			xSpeedOnWheelie *= 2;
		}

		xSpeedOriginal = xSpeed;

		// The ragdoll is created once and stays inactive until a crash places and enables it.
		driverRagDoll = (GameObject)Instantiate (driverRagDollPrefab);
		rigidbodyRagDoll = driverRagDoll.GetComponent<Rigidbody>();
		driverRagDoll.SetActive (false);

		animator = gameObject.GetComponentInChildren<Animator> ();
	}

	/// <summary>
	/// Only the touch branch looks up left and right, so under tilt those buttons stay unset;
	/// CheckUIButtonsAndTilt reads them only in its touch branch.
	/// </summary>
	protected override void Init(){
		if(controlType == CarControl.ControlType.Tilt){
			UIManager.instance.SetControlTypeToTilt ();
			upButton = GameObject.Find ("ButtonUp").GetComponent<ControlButton>();
			downButton = GameObject.Find ("ButtonDown").GetComponent<ControlButton>();

			wheelieButton = GameObject.Find ("ButtonWheelie").GetComponent<ControlButton>();
			wheelieButtonUI = GameObject.Find ("ButtonWheelie").GetComponent<Button>();
		}else{ //flick control
			UIManager.instance.SetControlTypeToTouch ();
			leftButton = GameObject.Find ("ButtonLeft").GetComponent<ControlButton>();
			rightButton = GameObject.Find ("ButtonRight").GetComponent<ControlButton>();
			upButton = GameObject.Find ("ButtonUp").GetComponent<ControlButton>();
			downButton = GameObject.Find ("ButtonDown").GetComponent<ControlButton>();

			wheelieButton = GameObject.Find ("ButtonWheelie").GetComponent<ControlButton>();
			wheelieButtonUI = GameObject.Find ("ButtonWheelie").GetComponent<Button>();
		}
	}

	void Update(){
		if (GameController.instance.gameState != GameController.GameState.Playing) {
			return;
		}

		CheckUIButtonsAndTilt ();

		//Update UI
		frames++;
		// currentSpeed is refreshed only here, so the music, the HUD and the wheelie gate lag by
		// up to ten frames.
		if (frames >= 10) {
			frames = 0;

			currentSpeed = speed.z;

			//update background music
			if (currentSpeed < mediumSpeed) {
				PlayerSoundManager.instance.UpdateToLowSpeed ();
			} else if (currentSpeed >= mediumSpeed && currentSpeed < highSpeed) {
				PlayerSoundManager.instance.UpdateToMediumSpeed ();
			} else if (currentSpeed >= highSpeed) {
				PlayerSoundManager.instance.UpdateToHighSpeed ();
			}

			UIManager.instance.UpdateSpeed (currentSpeed);
			UIManager.instance.UpdateDistance (gameObject.transform.position.z);

			//Wheelie
			if (currentSpeed >= minSpeedToWheelie) {
				wheelieButtonUI.interactable = true;

			} else if(currentSpeed < minSpeedToWheelie && isWheelieActive){
				wheelieButtonUI.interactable = false;
				Wheelie (false);

			}else{
				wheelieButtonUI.interactable = false;
			}
		}

		// The turbo countdown runs on every playing frame, and the boost is removed once it
		// reaches zero.
		if (turboEffect) {
			turboTimer -= Time.deltaTime;
			if (turboTimer <= 0f) {
				turboEffect = false;
				RemoveTurboSpeedBoost ();
			}
		}
	}

	void OnCollisionEnter(Collision collision){
		if (GameController.instance.gameState == GameController.GameState.GameOver) {
			return;
		}

		if (collision.gameObject.tag == "Car" || collision.gameObject.tag == "Obstacle") {
			animator.SetTrigger ("Crash");

			rigidbodyRagDoll.constraints = RigidbodyConstraints.None;
			// The ragdoll starts 3 units above the bike with the bike's rotation.
			driverRagDoll.transform.position = new Vector3 (transform.position.x, transform.position.y + 3f, transform.position.z);
			driverRagDoll.transform.rotation = transform.rotation;

			// The throw scales with forward speed, so at 25 m/s the force is 17500.
			float ragdollForce = speed.z * 700f;

			driverRagDoll.SetActive (true);
			rigidbodyRagDoll.AddForce (Vector3.forward * ragdollForce);

			Camera.main.GetComponent<FollowTarget> ().target = driverRagDoll.transform;
			Camera.main.GetComponent<FollowTarget> ().isRagDoll = true;
			Camera.main.GetComponent<Animation> ().Play("CameraShake");

			//Stop audio loop
			PlayerSoundManager.instance.Pause();
			SoundManager.instance.PlayClipCrash ();

			// Setting GameOver makes later collisions return at the top of this method.
			GameController.instance.gameState = GameController.GameState.GameOver;
			ScoreManager.instance.SetGameOver ();
		}
	}

	private void Wheelie(bool isActive){
		isWheelieActive = isActive;
		animator.SetBool ("wheelie", isActive);

		if (isActive) {
			xSpeed = xSpeedOnWheelie;
		} else {
			xSpeed = xSpeedOriginal;
		}

		Camera.main.GetComponent<FollowTarget> ().isWheelie = isWheelieActive;
	}

	protected override void ChangeVehicleRotation(){
		// The sign of the lateral speed picks the lean direction, and zero eases back to upright.
		if (speed.x > 0f) {
			rigidbodyObj.rotation = Quaternion.Slerp (rigidbodyObj.rotation, Quaternion.Euler (rigidbodyObj.rotation.x, rotationAngleY, -rotationAngleZ), Time.deltaTime * rotationSpeed);
		} else if (speed.x < 0f) {
			rigidbodyObj.rotation = Quaternion.Slerp (rigidbodyObj.rotation, Quaternion.Euler (rigidbodyObj.rotation.x, -rotationAngleY, rotationAngleZ), Time.deltaTime * rotationSpeed);
		} else {
			rigidbodyObj.rotation = Quaternion.Lerp (rigidbodyObj.rotation, Quaternion.Euler (0f, 0f, 0f), Time.deltaTime * rotationSpeed);
		}
	}

	protected override void ChangeVehicleRotationOnTilt(float accelerationX){
		// After normalization acceleration.x lies within -1 to 1, so the lean grows with the tilt,
		// up to the full angles.
		rigidbodyObj.rotation = Quaternion.Slerp (rigidbodyObj.rotation, Quaternion.Euler (rigidbodyObj.rotation.x, accelerationX * rotationAngleY, accelerationX * -rotationAngleZ), rotationSpeed * Time.deltaTime);
	}

	protected override void CheckUIButtonsAndTilt(){
		if (controlType == CarControl.ControlType.Tilt) {
			
			acceleration = Input.acceleration;
			// Normalizing only above unit length keeps small tilts unchanged while capping each
			// component at 1.
			if (acceleration.sqrMagnitude > 1.0f) {
				acceleration.Normalize ();
			}

			absoluteAcceleration = Mathf.Abs (acceleration.x);

			// A dead zone of 0.05 treats slight tilts as straight riding.
			if (absoluteAcceleration <= .05f) {
				MoveStraight ();
				animator.SetInteger ("animation", 1);
			} else {
				// Lateral speed is proportional to tilt, for example an xSpeed of 2 at a tilt of
				// 0.5 gives 1.
				speed = new Vector3 (xSpeed * acceleration.x, 0f, speed.z);

				if (acceleration.x <= 0.0f) {
					animator.SetInteger ("animation", 2);
				} else if (acceleration.x > 0.0f) {
					animator.SetInteger ("animation", 3);
				}
			}

			ChangeVehicleRotationOnTilt (acceleration.x);

		} else { 

			if (leftButton.isPressed) {
				MoveLeft ();
				animator.SetInteger ("animation", 2);
			} else if (rightButton.isPressed) {
				MoveRight ();
				animator.SetInteger ("animation", 3);
			} else {
				MoveStraight ();
				animator.SetInteger ("animation", 1);
			}

			ChangeVehicleRotation ();
		}

		// A crash-barrier collision blocks accelerating and also forces braking below.
		if (upButton.isPressed && !crashBarrierCollision) {
			Accelerate ();
		} else if (downButton.isPressed) {
			Brake ();
		}
			
		//STOP moving if hit crash barrier
		if (crashBarrierCollision) {
			Brake ();
		}

		//if turbo not active... decelerate
		if (!turboEffect) {
			Decelerate ();
		} 

		//wheelie
		if (wheelieButton.isPressed && wheelieButtonUI.interactable) {
			Wheelie (true);

		} else if (isWheelieActive && !wheelieButton.isPressed) {
			Wheelie (false);
		}
	}
}
