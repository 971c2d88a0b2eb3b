/*
 * Drives the player vehicle: input read in Update turns into the shared speed vector, and
 * FixedUpdate applies that vector to the rigidbody as a position step. Steering comes from device
 * tilt or from on-screen left and right buttons, depending on the saved control type. The up and
 * down buttons accelerate and brake, while a constant deceleration pulls forward speed back toward
 * its minimum. Trigger flags from crash barriers and turbo pickups change that loop. A hit on a
 * car or obstacle launches the driver rag doll and sets GameOver, which stops every per-frame
 * method here.
 */
using UnityEngine;
using System.Collections;

public class CarControl : MonoBehaviour {
	public static CarControl instance;

	public enum ControlType { Tilt, Touch }
	[HideInInspector]
	public ControlType controlType;

	protected Rigidbody rigidbodyObj;
	[HideInInspector]
	public Vector3 speed;
	protected float currentSpeed;

	[Header("Needed objects")]
	public GameObject driverRagDollPrefab;
	protected GameObject driverRagDoll;
	protected Rigidbody rigidbodyRagDoll;

	protected ControlButton leftButton;
	protected ControlButton rightButton;
	protected ControlButton upButton;
	protected ControlButton downButton;

	[Header("Car stats")]
	public float xSpeed = 5f;
	protected float minSpeed = 25f;
	public float maxSpeed = 105f;
	protected float decelerateStep = 0.02f;
	public float accelerationStep = 0.04f;
	public float brakeStep = 0.1f;
	protected float rotationSpeed = 5f;
	protected float rotationAngleZ = 10f;
	protected float rotationAngleY = 15f;
	protected float rotationAngleX = 5f;

	[HideInInspector]
	public float mediumSpeed;
	[HideInInspector]
	public float highSpeed;

	protected float turboSpeedBoost = 20f;
	protected float maxSpeedWithTurbo = 250f;
	protected float turboTimeLimit = 4f;
	
	protected float absoluteAcceleration;
	protected Vector3 acceleration;
	protected bool crashBarrierCollision = false;
	protected bool turboEffect = false;
	protected float turboTimer;
	protected string lastJump = string.Empty;
	protected int frames;

	/// <summary>
	/// Runs before Start, so the thresholds are ready for Init and Update. Dividing by 3.6 turns
	/// the km/h figures into metres per second: with the defaults, maxSpeed 105 becomes about
	/// 29.17, minSpeed 25 about 6.94 and the start speed 50 about 13.89. In tilt mode xSpeed is
	/// tripled, for example 5 to 15, so a full tilt of 1 gives 15 m/s sideways.
	/// </summary>
	void Awake()
	{
		instance = this;

		// Set the control type
		controlType = GameData.GetControlType();

		// convert speed format
		minSpeed = minSpeed / 3.6f;
		maxSpeed = maxSpeed / 3.6f;
		turboSpeedBoost = turboSpeedBoost / 3.6f;
		maxSpeedWithTurbo = maxSpeedWithTurbo / 3.6f;

		// Get the componentes 
		rigidbodyObj = gameObject.GetComponent<Rigidbody>();

		// Set the start speed
		speed = new Vector3(0, 0, 50f / 3.6f); // MUST BE Z (RUNNING)

		// Both sound bands are taken from the already converted maxSpeed: 29.17 / 2 is about 14.58
		// and 29.17 / 3 * 2 about 19.44, so a run starts in the low band at about 13.89.
		mediumSpeed = maxSpeed / 2;
		highSpeed = (maxSpeed / 3) * 2;

		// The tilt control is to sensitive, we need different values
		if (controlType == ControlType.Tilt)
			xSpeed = xSpeed * 3;
	}

	void Start()
	{
		// Get the right controls
		Init();
	}
	
	/// <summary>
	/// Runs from Start, after Awake has read the control type. Tilt mode looks up only the up and
	/// down buttons and leaves leftButton and rightButton null; only the touch branch of
	/// CheckUIButtonsAndTilt reads them. Each lookup goes by exact GameObject name, so a renamed
	/// button makes GetComponent throw here.
	/// </summary>
	protected virtual void Init()
	{
		if (controlType == ControlType.Tilt)
		{
			UIManager.instance.SetControlTypeToTilt();

			upButton = GameObject.Find("ButtonUp").GetComponent<ControlButton>();
			downButton = GameObject.Find("ButtonDown").GetComponent<ControlButton>();
		}
		else
		{
			UIManager.instance.SetControlTypeToTouch();
			
			leftButton = GameObject.Find("ButtonLeft").GetComponent<ControlButton>();
			rightButton = GameObject.Find("ButtonRight").GetComponent<ControlButton>();
			upButton = GameObject.Find("ButtonUp").GetComponent<ControlButton>();
			downButton = GameObject.Find("ButtonDown").GetComponent<ControlButton>();
		}
	}
	
	/// <summary>
	/// Nothing here runs unless the state is Playing, so speed stays unchanged while paused or
	/// crashed. Input is read every frame, but the engine sound band and the speed and distance
	/// readouts refresh only on every tenth playing frame.
	/// </summary>
	void Update()
	{
		if (GameController.instance.gameState != GameController.GameState.Playing)
			return;

		// Check buttons and tilt to calculate movements
		CheckUIButtonsAndTilt();

		frames++;

		if (frames >= 10)
		{
			frames = 0;

			// The bands compare speed.z in metres per second: below mediumSpeed is low, up to
			// highSpeed is medium and anything higher is high. With the default maxSpeed, 17 m/s
			// falls in the medium band.
			currentSpeed = speed.z;

			// Update the player running speed sound
			if (currentSpeed < mediumSpeed)
				PlayerSoundManager.instance.UpdateToLowSpeed();
			else if (currentSpeed >= mediumSpeed && currentSpeed < highSpeed)
				PlayerSoundManager.instance.UpdateToMediumSpeed();
			else if (currentSpeed >= highSpeed)
				PlayerSoundManager.instance.UpdateToHighSpeed();

			// Update score
			UIManager.instance.UpdateSpeed(currentSpeed);
			UIManager.instance.UpdateDistance(transform.position.z);
		}

		// Turbo manager
		if (turboEffect)
		{
			// The timer counts frame time only while Playing. At zero the flag clears, any forward
			// speed above maxSpeed is cut back to it, and Decelerate resumes in the input loop.
			turboTimer -= Time.deltaTime;
			
			if (turboTimer <= 0)
			{
				turboEffect = false;

				RemoveTurboSpeedBoost();
			}
		}
	}
	
	/// <summary>
	/// Moves the body by speed times the step length; inside FixedUpdate, Time.deltaTime returns
	/// the fixed timestep. At 0.02 s and 20 m/s forward, the car advances 0.4 m per physics step.
	/// </summary>
	void FixedUpdate() 
	{
		if (GameController.instance.gameState != GameController.GameState.Playing)
			return;

		// Move character
		rigidbodyObj.MovePosition(rigidbodyObj.position + speed * Time.deltaTime);
	}

	/// <summary>
	/// The early return on GameOver lets the crash sequence run only once, since the sequence ends
	/// by setting GameOver. Collisions with objects not tagged Car or Obstacle are ignored.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		// No player input and physics when GameOver
		if (GameController.instance.gameState == GameController.GameState.GameOver)
			return;

		// If we hit a car or a Obstacle
		if (collision.gameObject.tag == "Car" || collision.gameObject.tag == "Obstacle")
		{
			// Unfreeze rigidbody ragdoll constrains to fly
			rigidbodyRagDoll.constraints = RigidbodyConstraints.None;

			driverRagDoll.transform.position = new Vector3(transform.position.x, transform.position.y + 3f, transform.position.z);
			// The launch force grows with forward speed: at 20 m/s it is 16000. It is applied
			// along (0, 0.5, 1), so that is 8000 upward and 16000 forward.
			var force = speed.z * 800f; // magic number to adjust the ragdoll strength

			// Show ragdoll driver
			driverRagDoll.SetActive(true);

			rigidbodyRagDoll.AddForce(new Vector3(0f, 0.5f, 1.0f) * force);

			// Change the camera to focus on the dragdoll
			Camera.main.GetComponent<FollowTarget>().target = driverRagDoll.transform;
			Camera.main.GetComponent<FollowTarget>().isRagDoll = true;
			Camera.main.GetComponent<Animation>().Play("CameraShake");

			PlayerSoundManager.instance.Pause();

			SoundManager.instance.PlayClipCrash();

			// GameOver also stops Update, FixedUpdate and the input loop, so the car stays where
			// it hit.
			GameController.instance.gameState = GameController.GameState.GameOver;

			ScoreManager.instance.SetGameOver();
		}
	}

	/// <summary>
	/// The barrier flag stays set until OnTriggerExit sees the same tag; while it is set,
	/// acceleration is blocked and a brake step is forced each frame. A second turbo pickup
	/// restarts the four-second timer and adds another boost if speed is still under the turbo cap.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
		if (col.tag == "CrashBarrier")
			crashBarrierCollision = true;
		// A turbo pickup boosts the speed until the timer in Update runs out.
		else if (col.tag == "Turbo")
		{
			turboEffect = true;
			turboTimer = turboTimeLimit;
			AddTurboSpeedBoost();
			PlayerSoundManager.instance.PlayClipTurbo();
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if (col.tag == "CrashBarrier")
		  crashBarrierCollision = false;
	}

	/// <summary>
	/// Waits at least 0.25 s of frame time, yielding one frame at a time, then freezes the body's
	/// rotation again and clears the camera's jumping flag.
	/// </summary>
	IEnumerator RestoreRigidbodyConstraints()
	{
		float timer = 0.25f;

		while (timer >= 0)
		{
			timer -= Time.deltaTime;

			yield return 0;
		}

		rigidbodyObj.constraints = RigidbodyConstraints.FreezeRotation;
		Camera.main.GetComponent<FollowTarget>().isJumping = false;
	}

	#region Movements

	protected void MoveLeft()
	{
		// Lateral speed is set to a fixed -xSpeed while this runs; the forward component is kept.
		speed = new Vector3(-xSpeed, 0, speed.z);
	}
	
	protected void MoveRight()
	{
		speed = new Vector3(xSpeed, 0, speed.z);
	}
	
	/// <summary>
	/// Clears lateral speed and eases the body back toward level by a fraction of rotationSpeed *
	/// deltaTime on each call.
	/// </summary>
	protected void MoveStraight()
	{
		speed = new Vector3(0, 0, speed.z);

		// Use Quaternion Lerp()
		rigidbodyObj.rotation = Quaternion.Lerp(rigidbodyObj.rotation, Quaternion.Euler(0f, 0f, 0f), Time.deltaTime * rotationSpeed);
	}

	/// <summary>
	/// Speed is compared before the step is added, so it can pass maxSpeed by at most one step.
	/// Decelerate also runs in the same frame, so a held up button gains 0.04 - 0.02 = 0.02 per
	/// frame with the defaults. The nose-down pitch applies only while speed is more than 1 m/s
	/// below maxSpeed, so the car levels off near top speed.
	/// </summary>
	protected void Accelerate()
	{
		if (speed.z <= maxSpeed)
			speed = new Vector3(speed.x, 0, speed.z + accelerationStep);

		if (speed.z <= maxSpeed - 1)
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(-rotationAngleX, rigidbodyObj.rotation.eulerAngles.y, rigidbodyObj.rotation.eulerAngles.z), Time.deltaTime * rotationSpeed);
	}
	
	/// <summary>
	/// Acts only above minSpeed and pitches the nose up. Together with Decelerate, a held brake
	/// removes 0.12 per frame with the defaults.
	/// </summary>
	protected void Brake()
	{
		if (speed.z > minSpeed) {
			speed = new Vector3(speed.x, 0, speed.z - brakeStep);	
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(rotationAngleX, rigidbodyObj.rotation.eulerAngles.y, rigidbodyObj.rotation.eulerAngles.z), Time.deltaTime * rotationSpeed);
		}
	}

	protected void Decelerate()
	{
		if (speed.z > minSpeed) 
			speed = new Vector3(speed.x, 0, speed.z - decelerateStep);
	}

	/// <summary>
	/// The boost of about 5.56 m/s is added only while speed is under the cap of about 69.44, so
	/// one boost can carry speed past the cap.
	/// </summary>
	protected void AddTurboSpeedBoost()
	{
		if (speed.z < maxSpeedWithTurbo)
			speed = new Vector3(speed.x, 0, speed.z + turboSpeedBoost);
	}
	
	/// <summary>
	/// Ending the turbo does not subtract the boost; it only clamps speed.z down to maxSpeed, so
	/// speed already at or below maxSpeed is kept.
	/// </summary>
	protected void RemoveTurboSpeedBoost()
	{
		if (speed.z > maxSpeed)
			speed = new Vector3(speed.x, 0, maxSpeed);
	}
	
	/// <summary>
	/// Leans toward rotationAngleY yaw and rotationAngleZ roll on the side of travel, mirrored for
	/// negative lateral speed, and eases to level when lateral speed is zero. Straight driving
	/// therefore eases twice per frame, here and in MoveStraight.
	/// </summary>
	protected virtual void ChangeVehicleRotation()
	{
		if (speed.x > 0)
		    rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(rigidbodyObj.rotation.x, rotationAngleY, rotationAngleZ), Time.deltaTime * rotationSpeed);
		else if (speed.x < 0)
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(rigidbodyObj.rotation.x, -rotationAngleY, -rotationAngleZ), Time.deltaTime * rotationSpeed);
		else
			rigidbodyObj.rotation = Quaternion.Lerp(rigidbodyObj.rotation, Quaternion.Euler(0f, 0f, 0f), Time.deltaTime * rotationSpeed);
	}

	/// <summary>
	/// The lean scales with tilt: at acceleration.x 0.5, the targets are 7.5 degrees of yaw and 5
	/// degrees of roll.
	/// </summary>
	protected virtual void ChangeVehicleRotationOnTilt(float accelerationX)
	{
		rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(rigidbodyObj.rotation.x, accelerationX * rotationAngleY, accelerationX * rotationAngleZ), (rotationSpeed * Time.deltaTime));
	}

	/// <summary>
	/// Steering is resolved first, then forward speed. Up wins over down if both are held, barrier
	/// contact adds a brake step on top of any brake button, and Decelerate runs every frame
	/// without turbo.
	/// </summary>
	protected virtual void CheckUIButtonsAndTilt()
	{
		//Tilting movement direction
		if (controlType == ControlType.Tilt)
		{
			acceleration = Input.acceleration;

			// Normalizing only when the length exceeds 1 keeps each axis within -1 to 1 without
			// scaling up gentle readings.
			if (acceleration.sqrMagnitude > 1f)
				acceleration.Normalize();

			absoluteAcceleration = Mathf.Abs(acceleration.x);
			
			// A tilt of at most 0.025 counts as straight. Beyond that, lateral speed is xSpeed
			// times the tilt, for example 15 * 0.3 = 4.5 m/s.
			if (absoluteAcceleration <= 0.025f) {
				MoveStraight();	
			} else {
				speed = new Vector3(xSpeed * acceleration.x, 0f, speed.z);
			}

			ChangeVehicleRotationOnTilt(acceleration.x);
		}
		else
		{
			// If both side buttons are held, left wins.
			if (leftButton.isPressed)
				MoveLeft();
			else if (rightButton.isPressed)
				MoveRight();
			else 
				MoveStraight();
			
			ChangeVehicleRotation();
		}

		//Accelerate and brake
		if (upButton.isPressed && !crashBarrierCollision)
			Accelerate();
		else if (downButton.isPressed)
			Brake();
		
		// Brake on crash barriers collision
		if (crashBarrierCollision)
			Brake();
		
		// Deceleration on no turbo effect
		if (!turboEffect)
			Decelerate();
	}

	#endregion
}
