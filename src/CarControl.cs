using UnityEngine;
using System.Collections;

public class CarControl : MonoBehaviour 
{
	//control type implementation
	public enum ControlType 
	{
		Tilt,
		Touch
	};
	public ControlType controlType = ControlType.Touch;

	public static CarControl instance;

	//cached references
	private Rigidbody rigidbodyObj;
	[HideInInspector] // don't show the speed on Inspector
	public Vector3 speed;
	private float currentSpeed;
	private float xSpeedTilt;

	//controls
	public float xSpeed = 5.0f;

	//setup
	private float minSpeed = 25.0f;
	public float maxSpeed = 105.0f;
	private float decelerateStep = 0.02f;
	public float accelerationStep = 0.04f;
	public float brakeStep = 0.1f;
	[HideInInspector]
	public float mediumSpeed;
	[HideInInspector]
	public float highSpeed;
	private float absoluteAcceleration;
	private Vector3 acceleration;

	//vehicle rotation
	protected float rotationSpeed = 5.0f;
	protected float rotationAngleZ = 10.0f;
	protected float rotationAngleY = 15.0f;
	
	//controls
	private bool crashBarrierCollision;
	protected ControlButton leftButton;
	protected ControlButton rightButton;
	protected ControlButton upButton;
	protected ControlButton downButton;
	
	//drift
	private float driftModeSafeTime = 1.0f;
	private float driftModeStraightLineTime = 0.1f;
	private float driftModeTimer = 1.0f;
	private float driftModeSpeedLimit = 80.0f;
	[HideInInspector]
	public bool driftMode;

	//effects
	public GameObject turboEffect; 
	public GameObject smokeTrailEffect;

	//updade score timing
	private int frames;
	
	private void Awake()
	{
		instance = this;

		// The saved control type overrides the Inspector default.
		controlType = GameData.GetControlType();

		//convert km/h to m/s
		minSpeed = minSpeed / 3.6f;
		// maxSpeed is entered in km/h and becomes m/s here: 105 km/h becomes about 29.17 m/s.
		maxSpeed = maxSpeed / 3.6f;
		driftModeSpeedLimit = driftModeSpeedLimit / 3.6f;

		rigidbodyObj = gameObject.GetComponent<Rigidbody>();

		//start at 50 km/h
		speed = new Vector3(0.0f, 0.0f, 50.0f / 3.6f);

		mediumSpeed = maxSpeed / 2;
		// With maxSpeed at 29.17 m/s, medium is about 14.58 and high about 19.44. These thresholds
		// set the engine pitch.
		highSpeed = (maxSpeed / 3) * 2;

		//limit xSpeed to control
		xSpeedTilt = xSpeed * 3;
	}

	private void Start()
	{
		Init();
	}

	protected void Init()
	{
		// In tilt mode the left and right buttons are never looked up, and they are only read in
		// the touch branch.
		if (controlType == ControlType.Tilt)
		{
			UIManager.instance.SetControlTypeToTilt();
			upButton = GameObject.Find("ButtonUp").GetComponent<ControlButton>();
			downButton = GameObject.Find ("ButtonDown").GetComponent<ControlButton>();
		}
		else
		{
			UIManager.instance.SetControlTypeToTouch();
			leftButton = GameObject.Find("ButtonLeft").GetComponent<ControlButton>();
			rightButton = GameObject.Find ("ButtonRight").GetComponent<ControlButton>();
			upButton = GameObject.Find ("ButtonUp").GetComponent<ControlButton>();
			downButton = GameObject.Find ("ButtonDown").GetComponent<ControlButton>();
		}
	}
	
	private void Update()
	{
		//check for playing state
		if (GameController.instance.gameState != GameController.GameState.Playing)
		{
			return;
		}

		CheckUIButtonsAndTilt();

		//update UI (score and distance)
		frames++;
		// The UI and pitch refresh every 10th frame. currentSpeed changes only here, so the drift
		// and jump checks use a value up to 9 frames old.
		if (frames >= 10)
		{
			frames = 0;

			currentSpeed = speed.z;

			//update engine sounds (pitch)
			if (currentSpeed < mediumSpeed) 
			{
				PlayerSoundManager.instance.UpdatePitchToLow();
			}

			else if (currentSpeed >= mediumSpeed && currentSpeed < highSpeed) 
			{
				PlayerSoundManager.instance.UpdatePitchToNormal();
			}

			else if (currentSpeed >= highSpeed) 
			{
				PlayerSoundManager.instance.UpdatePitchToFast();
			}

			//update score
			UIManager.instance.UpdateSpeed(currentSpeed);
			UIManager.instance.UpdateDistance(transform.position.z);
		}
		
		//update drift mode remaining time
		if (driftMode)
		{
			driftModeTimer -= Time.deltaTime;
			// Drift ends when the timer runs out or speed falls below 80 km/h (about 22.2 m/s).
			if (driftModeTimer <= 0.0f || 
			    currentSpeed < driftModeSpeedLimit)
			{
				driftMode = false;
			}
		}
	}
	
	private void FixedUpdate()
	{
		//move vehicle
		if (GameController.instance.gameState != GameController.GameState.Playing)
		{
			//stop movement
			return;
		}
		else
		{
			// The car is moved directly by speed in m/s rather than by physics velocity. In
			// FixedUpdate, deltaTime is the fixed step.
			rigidbodyObj.MovePosition(rigidbodyObj.position + speed * Time.deltaTime); 
		}
	}

	// ==================== COLLISIONS ==================== //

	// Car Collision
	void OnCollisionEnter(Collision collision)
	{
		// After game over, further contacts are ignored, so the crash handling runs once.
		if (GameController.instance.gameState == GameController.GameState.GameOver)
		{
			return;
		}

		if (collision.gameObject.tag == "Car") 
		{
			//remove constraints
			rigidbodyObj.constraints = RigidbodyConstraints.None;
			collision.rigidbody.constraints = RigidbodyConstraints.None;
			
			//apply crash force
			float crashForce = speed.z * 1000;
			rigidbodyObj.AddTorque(rigidbodyObj.velocity.normalized * crashForce, ForceMode.Impulse); 
			collision.rigidbody.AddTorque(collision.rigidbody.velocity.normalized * crashForce, ForceMode.Impulse); 

			//add feedback
			Camera.main.GetComponent<Animation>().Play("CameraShake");
			PlayerSoundManager.instance.Pause();
			SoundManager.instance.PlayClipCrash();
			// Setting GameOver stops input handling in Update and movement in FixedUpdate.
			GameController.instance.gameState = GameController.GameState.GameOver;
			ScoreManager.instance.SetGameOver();
		}
		else if (collision.gameObject.tag == "Obstacle")
		{
			//remove car constraints
			rigidbodyObj.constraints = RigidbodyConstraints.None;
			
			//apply crash force
			float crashForce = speed.z * 1000;
			rigidbodyObj.AddTorque(rigidbodyObj.velocity.normalized * crashForce, ForceMode.Impulse); 
			
			//add feedback
			Camera.main.GetComponent<Animation>().Play("CameraShake");
			PlayerSoundManager.instance.Pause();
			SoundManager.instance.PlayClipCrash();
			GameController.instance.gameState = GameController.GameState.GameOver;
			ScoreManager.instance.SetGameOver();
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		//check for crash barrier
		if (col.tag == "CrashBarrier")
		{
			// While inside a barrier trigger, acceleration is blocked and braking is forced every
			// frame.
			crashBarrierCollision = true;
		}
	}
	
	private void OnTriggerExit(Collider col)
	{
		//check for crash barrier
		if (col.tag == "CrashBarrier")
		{
			crashBarrierCollision = false;
		}

		// Car jump and turbo activation
		else if (col.tag == "Jump" && currentSpeed >= driftModeSpeedLimit)
		{
			AddTurboEffect();
			
			//set car rotation to turbo mode
			rigidbodyObj.constraints = RigidbodyConstraints.None;
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(-25, rigidbodyObj.rotation.eulerAngles.y, rigidbodyObj.rotation.eulerAngles.z), Time.deltaTime * rotationSpeed);
			
			//apply turbo force
			float turboForce = speed.z * 750;
			// This force is applied once, on leaving the ramp.
			rigidbodyObj.AddForce(new Vector3(0, 0, 1) * turboForce);

			SoundManager.instance.PlayClipTurbo();
		}
	}
	
	// ==================== META OF ABSTRACTION ==================== //
	
	// Horizontal move to the left
	protected void MoveLeft()
	{
		//move vehicle left
		speed = new Vector3(-xSpeed, 0.0f, speed.z);
		
		if (driftMode)
		{
			// Steering during a drift resets the timer to 0.1 s, so the drift continues only while
			// steering keeps up.
			driftModeTimer = driftModeStraightLineTime;
			// The smoke trail is turned against the car's yaw.
			smokeTrailEffect.transform.rotation = Quaternion.Slerp(smokeTrailEffect.transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y * -1.0f, 0), Time.deltaTime * 10);
		}
	}
	
	// Horizontal move to the right
	protected void MoveRight()
	{
		//move vehicle right
		speed = new Vector3(xSpeed, 0.0f, speed.z);
		
		if (driftMode)
		{
			driftModeTimer = driftModeStraightLineTime;
			smokeTrailEffect.transform.rotation = Quaternion.Slerp(smokeTrailEffect.transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y * -1.0f, 0), Time.deltaTime * 10);
		}
	}
	
	// Horizontal vehicle stop
	protected void MoveStraight()
	{
		//move vehicle forward
		speed = new Vector3(0, 0.0f, speed.z);
		
		//vehicle rotation
		rigidbodyObj.rotation = Quaternion.Lerp(rigidbodyObj.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * rotationSpeed);
	}
	
	// Vertical accelerate
	protected void Accelerate()
	{
		//accelerate vehicle
		if (speed.z <= maxSpeed)
		{
			// The check happens before adding, so speed can pass max by up to one step. Decelerate
			// also runs every frame, so the net gain is 0.04 - 0.02 = 0.02 per frame.
			speed = new Vector3(speed.x, 0.0f, speed.z + accelerationStep);
		}
		
		//car pitch rotate without joystick
		if (speed.z <= maxSpeed - 1)
		{
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(-5, rigidbodyObj.rotation.eulerAngles.y, rigidbodyObj.rotation.eulerAngles.z), Time.deltaTime * rotationSpeed);
		}
	}
	
	// Vertical brake
	protected void Brake()
	{
		//brake vehicle
		if (speed.z > minSpeed)
		{
			// Above min speed the net loss is 0.1 + 0.02 = 0.12 per frame. Drift is cleared even
			// at min speed.
			speed = new Vector3(speed.x, 0.0f, speed.z - brakeStep);
			
			//brake pitch rotation without joystick
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(5, rigidbodyObj.rotation.eulerAngles.y, rigidbodyObj.rotation.eulerAngles.z), Time.deltaTime * rotationSpeed);
		}
		
		//if it's in drift mode, deactivate
		driftMode = false;
	}
	
	// Vertical decelerate
	protected void Decelerate()
	{
		if (speed.z > minSpeed)
		{
			// Speed never falls below about 6.94 m/s (25 km/h) through these steps.
			speed = new Vector3(speed.x, 0, speed.z - decelerateStep);
		}
	}

	// Change vehicle rotation on Z and Y axis
	protected void ChangeVehicleRotation()
	{
		//change rotation
		if (speed.x > 0)
		{
			//to the right
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(rigidbodyObj.rotation.eulerAngles.x, rotationAngleY, rotationAngleZ), Time.deltaTime * rotationSpeed);
		}
		else if (speed.x < 0)
		{
			//to the left
			rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(rigidbodyObj.rotation.eulerAngles.x, -rotationAngleY, -rotationAngleZ), Time.deltaTime * rotationSpeed);
		}
		else
		{
			//go straight
			rigidbodyObj.rotation = Quaternion.Lerp(rigidbodyObj.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * rotationSpeed);
		}
	}

	// Change vehicle rotation (on Y and Z axis)
	protected void ChangeVehicleRotationOnTilt(float accelerationX)
	{
		// accelerationX is within [-1, 1], so yaw reaches at most rotationAngleY.
		rigidbodyObj.rotation = Quaternion.Slerp(rigidbodyObj.rotation, Quaternion.Euler(rigidbodyObj.rotation.eulerAngles.x, accelerationX * rotationAngleY, accelerationX * rotationAngleZ), rotationSpeed * Time.deltaTime);
	}

	protected void CheckUIButtonsAndTilt()
	{
		if (controlType == ControlType.Tilt) 
		{
			acceleration = Input.acceleration;
			
			//limit the vector magnitude to 1.0
			if (acceleration.sqrMagnitude > 1.0f)
			{
				// Clamping keeps acceleration.x within [-1, 1], so sideways speed stays within
				// ±xSpeedTilt (15).
				acceleration.Normalize();
			}
			
			absoluteAcceleration = Mathf.Abs(acceleration.x);
			//if not tilted to the sides, go straight
			if (absoluteAcceleration <= 0.025f)
			{
				MoveStraight();
			}
			else
			{
				//tilt to left or right
				speed = new Vector3(xSpeedTilt * acceleration.x, 0.0f, speed.z);
				// Between 0.025 and 0.05 of tilt the car steers but the drift timer is not reset.
				if (driftMode && absoluteAcceleration >= 0.05f)
				{
					driftModeTimer = driftModeStraightLineTime;
					smokeTrailEffect.transform.rotation = Quaternion.Slerp(smokeTrailEffect.transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y * -1.0f, 0), Time.deltaTime * 10);
				}
			}

			//change the car rotation
			ChangeVehicleRotationOnTilt(acceleration.x);
		}

		else
		{
			//on left button pressed
			if (leftButton.isPressed)
			{
				MoveLeft();
			} 
			//on right button pressed
			else if (rightButton.isPressed)
			{
				MoveRight();
			}
			//when none is pressed
			else
			{
				MoveStraight();
			}

			//change the car rotation
			ChangeVehicleRotation();
		}

		//on up button pressed
		if (upButton.isPressed && !crashBarrierCollision)
		{
			Accelerate();
		} 
		//on down button pressed
		else if (downButton.isPressed)
		{
			Brake();
		}

		// Holding down while on a barrier calls Brake twice in one frame.
		if (crashBarrierCollision)
		{
			Brake();
		}

		// Decelerate always runs last, after any accelerate or brake.
		Decelerate();
	}
	
	// ==================== EFFECTS ==================== //
	
	// Activate the turbo effect
	private void AddTurboEffect()
	{
		//activate the turbo flame effect
		turboEffect.SetActive(true);
		StartCoroutine("DeactivateTurbo");
	}
	
	// Deactive the turbo effect
	private IEnumerator DeactivateTurbo()
	{
		//wait for turbo flame duration
		float timer = 0.3f;
		// The turbo flame lasts about 0.3 s before drift mode starts.
		while (timer >= 0.0f)
		{
			timer -= Time.deltaTime;
			yield return 0;
		}
		
		//deactivate turbo flame effect
		turboEffect.SetActive(false);
		
		//activate drift mode
		ActivateDriftMode();
	}
	
	// ==================== DRIFT MODE ==================== //
	
	// Activate Drift Mode
	private void ActivateDriftMode()
	{
		driftModeTimer = driftModeSafeTime;
		driftMode = true;
		// A negative yaw angle turns the nose the opposite way during turns while drifting.
		rotationAngleY = -40;
		
		//start smoke effect
		StartCoroutine("ActivateSmokeTrail");
		
		//watch out for the time remaining on drift mode
		StartCoroutine("CheckDriftModeActive");
	}
	
	//Activate smoke trail
	private IEnumerator ActivateSmokeTrail()
	{
		//wait before activating smoke
		float timer = 0.5f;
		while (timer >= 0.0f)
		{
			timer -= Time.deltaTime;
			yield return 0;
		}
		
		// Smoke starts only if the drift survived the 0.5 s delay.
		if (driftMode)
		{
			smokeTrailEffect.SetActive(true);
		}
	}
	
	//Wait until drift mode time is zero
	private IEnumerator CheckDriftModeActive()
	{
		while (driftMode)
		{
			yield return 0;
		}
		
		//deactivate drift mode
		rotationAngleY = 15.0f;
		// This restores the rotation locks that the jump and crash code removed.
		rigidbodyObj.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		smokeTrailEffect.SetActive(false);
	}
}
