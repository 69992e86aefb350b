///////////////////////////////////////////////////////
// Unity 4 compliant kart controller
// 

using UnityEngine;

/// <summary>
/// Drives one kart, either from player input or by steering toward waypoints. Start builds four
/// wheel colliders from the wheel transforms. Each physics step then chooses steer, throttle and
/// brake, picks a gear, smooths engine RPM and torque into the driven wheels, moves the visual
/// wheels to match the colliders, and applies anti-roll forces. Trigger hits on checkpoints, taken
/// in order, count laps. Finishing the last lap writes an end time into the shared raceController;
/// for the player car it also hands control to the AI, shows the results and saves unlocks to
/// PlayerPrefs. Awake must fill the waypoint and checkpoint arrays, and Start must create the
/// colliders, before FixedUpdate and antiRoll index them.
/// </summary>
public class MCar : MonoBehaviour
{
public int paintJob;
/// <summary>
/// Race position, shown as "place/4"; the player car copies it into rc.playerPos so AI cars can
/// compare against it.
/// </summary>
public int place;
public int pCalc;
public Material[] paintJobs = new Material [8];
public AudioClip unlockSound;
public AudioClip impact;
public int lap = 1;
/// <summary>
/// Force per unit of difference in suspension travel between the two wheels of an axle, used by
/// antiRoll.
/// </summary>
public float AntiRoll = 5000.0F;
/// <summary>
/// Copied from rc.numLaps in Start; Update only refreshes the HUD while lap is at most this value.
/// </summary>
private int numbaLaps;
public float startTime;
public float lapTime;
private float timeSpan;
private string timeString;
private float wrongTime;
public Renderer brakeLightL;
public Renderer brakeLightR;
/// <summary>
/// Touch throttle: +1 for a touch in the lower-right quarter, -1 in the lower-left, unchanged for
/// the upper half, 0 with no touch.
/// </summary>
private float touchThrottle;
/// <summary>
/// Added to the AI throttle of 1; a negative value also turns on the brake lights.
/// </summary>
public float abrake;
/// <summary>
/// Added to the AI steer value after it is computed from the waypoint direction.
/// </summary>
public float asteer;
private GameObject camera;
public bool controllable = true;
public GameObject checkForActive;
private ParticleEmitter dust;
public TextMesh guiText;
public TextMesh guiTextRight;
public TextMesh guiTextMid;
private Renderer wrongWay;

private WheelCollider WheelFL;
private WheelCollider WheelFR;
private WheelCollider WheelBL;
private WheelCollider WheelBR;
public bool canGo;
public bool ai;
public float aiLevel = 1.0F; 
public Transform waypointContainer;
/// <summary>
/// Filled in child order by Awake; entries at wpc and beyond stay null, and curWaypoint wraps at
/// wpc.
/// </summary>
private Transform[] waypoints = new Transform [32];
private int curWaypoint;
private int wpc;
public Transform checkpointContainer;
/// <summary>
/// Filled like waypoints; cpc is the count, and wrapping curCheckpoint at cpc is what adds a lap.
/// </summary>
private Transform[] checkpoints = new Transform [32];
public int curCheckpoint;
private int cpc;
private raceController rc;
public float resetTime = 5.0F;
/// <summary>
/// Seconds spent nearly still with fewer than four wheels grounded; reaching resetTime respawns the
/// car.
/// </summary>
private float contactTimer;
/// <summary>
/// Seconds since the respawn point was last moved; it only moves after more than 5 s while driving
/// on all four wheels.
/// </summary>
private float resetPointTimer;
/// <summary>
/// Respawn point used by resetCar, first set in Start to the starting transform.
/// </summary>
private Vector3 startPos = new Vector3(0.0F, 0.0F, 0.0F);
private Quaternion startRot = new Quaternion(0.0F,0.0F,0.0F,0.0F);

	private class WheelData
		{
			public Transform transform;
			public GameObject go;
			public WheelCollider col;
			public Vector3 startPos;
			public float rotation;
			public float maxSteer;
			public bool motor;
		}

		// ====================================================
		// 			V A R I A B L E S
		// ====================================================
		
		
	
	
		// setting
		// ====================================================
		
		/** Wheel transforms */
		public Transform wheelFR;
		public Transform wheelFL;
		public Transform wheelBR;
		public Transform wheelBL;
		
		/** Some interesting settings */
		public float suspensionDistance = 0.2F;
		public float springs = 1000.0F;
		public float dampers = 2.0F;
		public float wheelRadius = 0.25F;
		public float torque = 100.0F;
		public float brakeTorque = 2000.0F;
		public float wheelWeight = 3;
		public Vector3 shiftCentre = new Vector3(0.0F, -0.25F, 0.0F);
		public float maxSteerAngle = 30;
		
		/** Shift down when RPM decreases this level */
		public float shiftDownRPM = 1500.0F;
		
		/** Shift up when RPM increases this level */
		public float shiftUpRPM = 2500.0F;
		
		public float idleRPM = 500.0F;
		
		/** Stiffness of the forward and sideways friction */
		public float fwdStiffness = 0.1F;
		public float swyStiffness = 0.1F;		
		
		/** What gears are available and how effective are they (torque multipliers). No need to define reverse. */
		public float[] gears = new float[]{-10, 9, 6, 4.5F, 3, 2.5F};
		
		public bool automatic = true;
        /// <summary>
        /// Unmodified torque kept so the AI can rescale torque from it on every step without
        /// compounding.
        /// </summary>
        private float startTorque;
		
		
		/** Wheel drive configuration */
		public JWheelDrive wheelDrive;
		
		
		
		// private
		// ====================================================
		
		/** Index in the gear array, indicating the currently used gear  */
		private int currentGear = 1;
		
		/** The car body and the wheels */
		private WheelData[] wheels;
		
		/** In this array, the efficiency is indicated for RPM value each array index is step percent over the entire scale. Only input positive values. */
		public float killEngineSoundTimeout = 3.0F;
		/// <summary>
		/// Efficiency multiplier indexed by motorRPM / efficiencyTableStep; e.g. 1800 rpm gives
		/// index 7 and 1.0, while the 5500 cap gives index 22, clamped to the last entry, 0.05.
		/// </summary>
		private float[] efficiencyTable = new float[]{ 0.6F, 0.65F, 0.7F, 0.75F, 0.8F, 0.85F, 0.9F, 1, 1, 0.95F, 0.8F, 0.7F, 0.6F, 0.5F, 0.45F, 0.4F, 0.36F, 0.33F, 0.3F, 0.2F, 0.1F, 0.05F};
		private float efficiencyTableStep = 250.0F;
		/** Used for automatic accelation */
		private float shiftDelay;
		/// <summary>
		/// Smoothed target wheel RPM; a driven wheel spinning faster than this gets no motor
		/// torque.
		/// </summary>
		private float wantedRPM;
		/// <summary>
		/// Smoothed engine RPM derived from driven-wheel RPM and the gear ratio, capped at 5500; it
		/// drives gear shifts, efficiency and sound pitch.
		/// </summary>
		private float motorRPM;
		private AudioSource audioSource;
		private float killEngine;

		// ====================================================
		// 			H E L P E R   M E T H O D S
		// ====================================================
		
		/**
			Prepares the wheel data and structures describing a wheel.
		*/	
		private WheelData SetWheelParams(Transform wheel, float maxSteer, bool motor)
		{		
			// All four wheel transforms must be assigned, or Start stops here with an exception.
			if(wheel == null)
			{		
				throw new System.Exception("wheel not connected to script!");
			}
				
			WheelData data = new WheelData();
			
			// Each wheel gets its own new child object carrying the WheelCollider, placed at the
			// wheel's position, so the visual transform stays free to be moved and rotated.
			GameObject wheelColliderGo = new GameObject("WheelCollider");
			wheelColliderGo.transform.parent = transform;
			wheelColliderGo.transform.position = wheel.position;
			WheelCollider wheelCollider = (WheelCollider) wheelColliderGo.AddComponent(typeof(WheelCollider));
			wheelCollider.motorTorque = 0;
			
			// Slots fill in call order. With Start's order, the field WheelFL holds the collider
			// at wheelFR and WheelFR the one at wheelFL, and likewise at the back.
			if(!WheelFL){
				WheelFL = wheelCollider;
			}else if(!WheelFR){
				WheelFR = wheelCollider;
			}else if(!WheelBL){
				WheelBL = wheelCollider;
			}else if(!WheelBR){
				WheelBR = wheelCollider;
			}
			
			data.transform = wheel;
			data.go = wheelColliderGo;
			data.col = wheelCollider;
			// Local rest position, used in FixedUpdate to drop an airborne visual wheel to full
			// suspension length.
			data.startPos = wheelColliderGo.transform.localPosition;
			data.maxSteer = maxSteer;
			data.motor = motor;
			return data;
		}
		
		// ====================================================
		// 			U N I T Y   M E T H O D S
		// ====================================================
		
		
		private void Awake()
		{
			
	// Only the player car takes its paint job from saved prefs; AI cars keep the inspector value.
	if (controllable){
	paintJob = PlayerPrefs.GetInt("PaintJob");
	}
			// The order of the container's children is the order the AI drives the waypoints in.
			foreach (Transform child in waypointContainer)
			{
				waypoints[wpc]= child;
				wpc += 1;
			}
			foreach(Transform child in checkpointContainer){
				checkpoints[cpc]= child;
				cpc += 1;
			}
		} 
		
		
		private void Start()
		{
		// Needs scene objects named "raceController" and "wrongWay" to exist, or Start throws.
		rc = GameObject.Find("raceController").GetComponent<raceController>();
		wrongWay = GameObject.Find("wrongWay").renderer;
		startTorque = torque;
			// paintJob indexes paintJobs, so it must lie within the array.
			transform.FindChild("basictruck").FindChild("body").renderer.material = paintJobs[paintJob];
			camera = GameObject.Find("Camera");
			
			startTime = Time.time;
			lapTime = Time.time;
			numbaLaps = rc.numLaps;
			
			startPos = transform.position;
			startRot = transform.rotation;
			
			dust = transform.FindChild("Dust Trail").GetComponent<ParticleEmitter>();
			
			wheels = new WheelData[4];
			// JWheelDrive.All makes both axles driven.
			bool frontDrive = (wheelDrive==JWheelDrive.Front||wheelDrive==JWheelDrive.All);
			bool backDrive = (wheelDrive==JWheelDrive.Back||wheelDrive==JWheelDrive.All);
			// Only the front pair gets a steer limit; the rear pair's 0 keeps steer * maxSteer at
			// zero.
			wheels[0] = SetWheelParams(wheelFR, maxSteerAngle, frontDrive);
			wheels[1] = SetWheelParams(wheelFL, maxSteerAngle, frontDrive);
			wheels[2] = SetWheelParams(wheelBR, 0.0f, backDrive);
			wheels[3] = SetWheelParams(wheelBL, 0.0f, backDrive);
			
			
			foreach(WheelData data in wheels)
			{
				WheelCollider w = data.col;
				
				// sets some base props including spring
				w.suspensionDistance = suspensionDistance;
				// JointSpring and WheelFrictionCurve are structs, so each is copied, edited and
				// assigned back to take effect.
				JointSpring spring = w.suspensionSpring;
				spring.spring = springs;
				spring.damper = dampers;
				w.suspensionSpring = spring;
				w.radius = wheelRadius;
				w.mass = wheelWeight;
				
				// sticky! sticky! sticky! Fast cars turning left!
				WheelFrictionCurve fc = w.forwardFriction;
				fc.asymptoteValue = 5000.0f;
				fc.extremumSlip = 2.0f;
				fc.asymptoteSlip = 20.0f;
				fc.stiffness = fwdStiffness;
				w.forwardFriction = fc;
				fc = w.sidewaysFriction;
				fc.asymptoteValue = 7500.0f;
				fc.asymptoteSlip = 2.0f;
				fc.stiffness = swyStiffness;
				w.sidewaysFriction = fc;
			}
			
			// another stickyness, more down force to the car
			rigidbody.centerOfMass += shiftCentre;
			
			// as an example assume we have an engine sound on all times, but we can turn it off
			audioSource = (AudioSource)GetComponent(typeof(AudioSource));
			
			if(audioSource == null)
			{
				Debug.Log("No audio source, add one to the car with looping engine noise (but can be turned off");
			}
		}
		
		private void Update(){
			if(Input.GetKeyDown("page up")){
				ShiftUp();
			}
			if(Input.GetKeyDown("page down")){
				ShiftDown();
			}
// Only the first touch is read.
if(Input.touchCount>0){
	Vector2 touchPos = Input.GetTouch(0).position;
	
	if(touchPos.x >= Screen.width/2 && touchPos.y < Screen.height/2){
		touchThrottle = 1;
	} else if (touchPos.y < Screen.height/2){
	touchThrottle = -1;
	}
	
} else {
	touchThrottle = 0;	
}
			// lap time 
		timeSpan = Time.time - startTime;
		// Splits seconds into minutes, seconds and hundredths; e.g. 125.5 s gives 2, 5, 50,
		// formatted as "02:05:50".
		int mins = (int)Mathf.Floor(timeSpan / 60);
		int secs = (int)Mathf.Floor(timeSpan) % 60;
		int mili = (int)Mathf.Floor((timeSpan - Mathf.Floor(timeSpan)) * 100);
		
		
			// race in progress

if(guiText && lap<=numbaLaps){
			// Time since lapTime, which OnTriggerEnter resets at each new lap.
			float lapSpan = Time.time - lapTime;
			int lMins = (int)Mathf.Floor(lapSpan / 60);
			int lSecs = (int)Mathf.Floor(lapSpan) % 60;
			int lMili = (int)Mathf.Floor((lapSpan - Mathf.Floor(lapSpan)) * 100);
				timeString = string.Format("{0:00}:{1:00}:{2:00}", mins, secs, mili);
			string lapString = string.Format("{0:00}:{1:00}:{2:00}", lMins, lSecs, lMili);
				float speed = Mathf.Round(rigidbody.velocity.magnitude*3.6F);
 guiText.text = lap + "/" + numbaLaps;
guiTextRight.text = place + "/4";

if(controllable){
	// Publishes the player's position so AI cars can scale their torque against it.
	rc.playerPos = place;
}
if(canGo){
guiTextMid.text = timeString + "\n" + lapString;
}
}

		}
		public void ShiftUp()
		{
			float time = Time.timeSinceLevelLoad;
			
			// One shared cooldown gates both directions: an upshift blocks all shifts for 1 s, a
			// downshift for 0.1 s.
			if(time < shiftDelay)
			{
				// prevent shift up on shift up and velocity increase on shift up
				return;
			}
			
			// Clamps at the highest gear; index 0 holds the negative ratio used for reverse.
			if(currentGear < gears.Length-1)
			{
				currentGear++;
				shiftDelay = time + 1.0f; 
			}
			
		}
		
		public void ShiftDown()
		{
			float time = Time.timeSinceLevelLoad;
			
			if(time < shiftDelay)
			{
				// prevent shift up on shift up and velocity increase on shift up
				return;
			}
			
			if(currentGear > 0)
			{
				currentGear--;
				shiftDelay = time + 0.1f; 
			}
		}
		

		private void FixedUpdate()
		{
			float delta = Time.fixedDeltaTime;
			float steer = 0.0f;
			// touchThrottle only holds the touch input, which is added to the axis below.
			float throttle = 0.0f;
			bool brake = false;

			// Input is read only while checkForActive is unset or active; otherwise steer and
			// throttle stay 0.
			if(checkForActive == null || checkForActive.active){
			if(controllable){
				// user input
				
				steer = Input.GetAxis("Horizontal")
	- Input.acceleration.y*2; // UNITY_IPHONE steering habdling compatible
			// The clamp comes after the tilt term is added, so the combined steer stays within
			// -1..1.
			if(steer > 1){
				steer = 1;
			}
			if(steer < -1){
				steer = -1;
			}
				// Keyboard axis plus touch, so throttle can range from -2 to 2.
				throttle = Input.GetAxis("Vertical") + this.touchThrottle;
				brake = Input.GetButton("Jump");
			}
		}
			
		
			
			// WrongWay
		if(controllable){
			// If the current checkpoint lies behind the car (negative local z) for more than a
			// second, the wrong-way sign shows; it hides as soon as the checkpoint is ahead again.
			Vector3 relativecheckpoint = transform.InverseTransformPoint(checkpoints[curCheckpoint].transform.position);

			if(relativecheckpoint.z < 0.0f){
			
				wrongTime += Time.deltaTime;
				if(wrongTime > 1.0F){
	wrongWay.enabled = true;
	}
				} else {
	wrongWay.enabled = false;
	wrongTime = 0.0F;
	}
}

            // AI
			if(ai){
				// AI runs after player input and overrides it, so a car switched to AI at the
				// finish drives itself.
				throttle = 1 + this.abrake;
		
			Vector3 relativewaypoint = transform.InverseTransformPoint(waypoints[curWaypoint].transform.position);
				// Ratio of sideways offset to distance; a waypoint 10 right and 10 ahead gives
				// 10/14.14 ≈ 0.71.
				steer = relativewaypoint.x / relativewaypoint.magnitude;
			
				steer += this.asteer;
			
				// Rubber-banding: a car placed behind the player gets more torque. At level 2 with
				// torque 100 that is 110 when behind and 90 otherwise. Other levels leave torque
				// unchanged.
				if(aiLevel == 1){
					if(place > rc.playerPos){
						torque = startTorque * 0.9F;
					} else {
						torque = startTorque * 0.7F;
					}
				} else if (aiLevel == 2){
					if(place > rc.playerPos){
						torque = startTorque * 1.1F;
					} else {
						torque = startTorque * 0.9F;
					}
				} else if (aiLevel == 3){
					if(place > rc.playerPos){
						torque = startTorque * 1.3F;
					} else {
						torque = startTorque;
					}
				}
			
			// Within 30 units the AI targets the next waypoint, wrapping to the first after the
			// last filled entry.
			if(Vector3.Distance(transform.position, waypoints[curWaypoint].transform.position) < 30){
				curWaypoint += 1;
				if(curWaypoint >= wpc){
					curWaypoint = 0;
				}
			}
			}
			
			
			
				// Until canGo is set, throttle is zeroed, but steering and braking still apply.
				if(!canGo){
			throttle = 0;
			this.touchThrottle = 0;
			}
			// automatic gear up/down
			if(automatic && currentGear == 1 && throttle < 0.0f)
			{
				// In automatic mode, pulling back in first gear selects reverse (gear 0); only the
				// first matching branch runs each step.
				ShiftDown();
			}
			else if(automatic && currentGear == 0 && throttle > 0.0f)
			{
				// Accelerating forward while in reverse selects first gear.
				ShiftUp();
			}
			else if(automatic && motorRPM > shiftUpRPM && throttle > 0.0f) 
			{
				// Upshift once smoothed engine RPM passes shiftUpRPM under throttle.
				ShiftUp();
			}
			else if(automatic && motorRPM < shiftDownRPM && currentGear > 1)
			{
				// Downshift below shiftDownRPM, but never below first gear, so reverse is entered
				// only by the branch above.
				ShiftDown();
			} 
		
			// In reverse, throttle is negated so pulling back becomes positive drive against the
			// negative gear ratio.
			if(automatic && currentGear == 0)
			{
				// rev in opposite ways
				throttle = -throttle;
			}
			
			
			// apply brake if we would drive in other direction
			if(throttle < 0.0f)
			{
				// Any remaining negative throttle means brake instead of drive, with no torque and
				// a zero RPM target.
				brake = true;
				
				// stay static
				throttle = 0.0f;
				
				// maintain RPM
				wantedRPM = 0.0f;
			}

			// Brake lights follow only touch braking and the AI brake offset, not the keyboard
			// brake button.
			if(this.touchThrottle < 0 || this.abrake < 0){
				brakeLightL.enabled = true;
				brakeLightR.enabled = true;
				
			} else {
				brakeLightL.enabled = false;
				brakeLightR.enabled = false;
			}
			
		
        	// Exponential smoothing toward 5500 * throttle; from rest at full throttle the first
        	// step gives 550.
        	wantedRPM = 5500.0F * throttle * 0.1F + wantedRPM * 0.9F;
			
			// configure wheels and transformations
			
			float rpm = 0.0f;
			int motorizedWheels = 0;
			bool floorContact = false;
			int groundedWheels = 0;
					
			foreach(WheelData data in wheels)
			{				
				WheelCollider w = data.col;
				
				
				if(data.motor)
				{					
					rpm += w.rpm;
					motorizedWheels++;
				}
				
				// update rotation of the object itself given current wheel RPM
				data.rotation = Mathf.Repeat(data.rotation + delta * w.rpm * 360.0f / 60.0f, 360.0f);
				// Wheels on the left (negative local x) face the other way, so their spin is
				// negated to roll the same way as the right side.
				if(data.transform.localPosition.x < 0){
				data.transform.localRotation = Quaternion.Euler (0.0f, 270.0f + w.steerAngle, -data.rotation);
				} else {
				data.transform.localRotation = Quaternion.Euler (0.0f, 90.0f + w.steerAngle, data.rotation);
				}
				// update the wheel transformation
				Vector3 pos = data.transform.localPosition;
				WheelHit hit;
				if(w.GetGroundHit(out hit))
				{
					// Moves the visual wheel so its centre sits one radius above the ground hit,
					// measured along the car's up axis.
					pos.y -= Vector3.Dot(data.transform.position - hit.point, transform.up) - w.radius;
					// Set only when a driven wheel touches the ground.
					floorContact = floorContact || data.motor;
					groundedWheels += 1;
				}
				else
				{					
					// set the wheel to maximum down (w.radius was just making it bounce weirdly)
					pos.y = data.startPos.y - suspensionDistance;
				}
				data.transform.localPosition = pos;
			}
			// if we have a puff of leaving dust trailing the vehicle
		if (groundedWheels >1 && rigidbody.velocity.magnitude > 10){
			dust.emit = true;
		} else {
			dust.emit = false;
		}
			// Counts as stuck when nearly stopped without all four wheels grounded, e.g. upside
			// down or hung on an edge.
			if(groundedWheels < 4 && rigidbody.velocity.magnitude < 1){
				contactTimer += Time.deltaTime;
				if(contactTimer > 2){
				}
				if(contactTimer > resetTime){
				contactTimer = 0.0F;
				resetCar();

				}
			} else {
			
				contactTimer = 0.0F;
				// The timer keeps growing while the car is slow or airborne, so the next
				// qualifying step moves the respawn point at once.
				resetPointTimer += Time.deltaTime;
				if(resetPointTimer > 5.0F){
					if(rigidbody.velocity.magnitude > 1.5F && groundedWheels == 4){
				resetPointTimer = 0.0F;
				startPos = transform.position;
				startRot = transform.rotation;
				}
			}
			} 
			// calculate final RPM and then torque according to gears and engine efficiency
			if(motorizedWheels > 1)
			{
				// Averages the driven wheels' RPM; with no driven wheels rpm stays 0.
				rpm = rpm / motorizedWheels;
			}
			
			// update engine efficiency, just a calculated property
			this.motorRPM = 0.95f * this.motorRPM + 0.05f * Mathf.Abs(rpm * gears[currentGear]);
			
			if(this.motorRPM > 5500.0F)
			{
				this.motorRPM = 5500.0F;
			}			
			
			// Truncates to a table row; the clamps below keep the index inside the table.
			int index = (int) (this.motorRPM / efficiencyTableStep);
			
			if(index >= efficiencyTable.Length)
			{				
				index = efficiencyTable.Length - 1;
			}
			
			if(index < 0)
			{
				index = 0;
			}			
			
			// Negative in reverse because gear 0's ratio is negative.
			float newTorque = torque * gears[currentGear] * efficiencyTable[index];
			
			// update all wheels torque and steering
		
			foreach(WheelData data in wheels)
			{
				WheelCollider w = data.col;
				
				if(data.motor)
				{					
					// Cuts torque when the wheel outruns the target; because braking sets
					// wantedRPM to 0, any spin cuts torque then. Otherwise torque eases 10% per
					// step toward newTorque.
					if(Mathf.Abs(w.rpm) > Mathf.Abs(wantedRPM))
					{
						w.motorTorque = 0.0F;
					}
					else
					{
						w.motorTorque = w.motorTorque * 0.9f + newTorque * 0.1f;						
					}				
				}

				w.brakeTorque = (brake==true) ? brakeTorque : 0;
				w.steerAngle = steer * data.maxSteer;
				
			}
			// Runs after the wheel colliders are updated and reads the four collider fields set in
			// SetWheelParams.
			antiRoll();
			// update audisource
			if(audioSource != null && controllable)
			{		
				// Maps idleRPM..shiftUpRPM onto pitch 1..3; with the defaults, 1500 rpm gives 1 +
				// 1000/2000 * 2 = 2.
				float pitch = Mathf.Clamp(1.0f + ((motorRPM - idleRPM) / (shiftUpRPM - idleRPM) * 2), 1.0f, 3.0f);
				
				
				
				audioSource.pitch = pitch;
				float rpmThreshold = 0;
				// motorRPM is built from absolute values and starts at 0, so this branch is taken
				// every step and restarts the engine loop whenever it has stopped.
				if(this.motorRPM >= rpmThreshold)
				{
					
					// if not playing, play and reset timeout kill
					
					if(!audioSource.isPlaying && controllable)
					{
	
						audioSource.Play();	
					}
					
					killEngine = Time.time + this.killEngineSoundTimeout;					
				} else{			
					if(audioSource.isPlaying && Time.time > killEngine)
					{
					}
				}
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			// Only the checkpoint whose name matches the current one counts, so checkpoints must
			// be passed in order and hit out of turn are ignored.
			if(other.GetComponent<checkpoint>() != null && other.name == checkpoints[curCheckpoint].name){
				curCheckpoint += 1;
				if(curCheckpoint >= cpc){
					curCheckpoint = 0;
					lap += 1;
					lapTime = Time.time;
					// Lap is numLaps + 1 right after the final lap is completed.
					if(lap == rc.numLaps + 1){
					// tDone counts finished cars and indexes the next free result slot; a slot
					// that already holds a time is left alone.
					if(rc.endTimes[rc.tDone] == 0.0F){
						rc.endTimes[rc.tDone] = timeSpan;
						rc.endNames[rc.tDone] = namer(paintJob);
						rc.tDone += 1;
						
					}
						// The player's place is the number of cars finished so far, counting
						// itself; control then passes to the AI and the camera is eased out.
						if(controllable){
							rc.playerPos = rc.tDone;
							Debug.Log("Player placed " + rc.playerPos);
							camera.GetComponent<CarSmoothFollow>().height = 5F;
							camera.GetComponent<CarSmoothFollow>().rotationSnapTime = 3.0F;
							controllable = false;
							ai = true;
						if(rc.tDone < 4){
						//set ai finish times
						for(int i = 0;i < 4;i++){
							// Each empty slot gets the previous slot's time plus 0.2 to 5 s and a
							// name from rc.places[i + 1].
							if(rc.endTimes[i] == 0.0F){
								rc.endTimes[i] = rc.endTimes[i-1] + UnityEngine.Random.Range(0.2F,5);
								rc.endNames[i] = namer(rc.places[i+1]);
							}
						}
						}
						for(int i=0;i < 4;i++){
						Debug.Log("EndTime" + i + " " + rc.endNames[i] + " - " + rc.endTimes[i]);
						}
						finishedRace();
					}
			}
		}
}
		}
		
		private void OnCollisionEnter(Collision collision){
			if(controllable){
				if(collision.relativeVelocity.magnitude > 1.5F){
					// Impact volume scales with relative collision speed, so harder hits play
					// louder.
					audioSource.PlayOneShot(impact, 100.0F * collision.relativeVelocity.magnitude);
				}
			}
		}
		
		/// <summary>
		/// Paint jobs 0 to 5 have names; any other index gives an empty string.
		/// </summary>
		public string namer(int pj){
			string result = string.Empty;
			if(pj == 0){
				result = "Shark Bite";
			}else if(pj == 1){
				result = "Bonecrusher";
			}else if(pj == 2){
				result = "Classified";
			}else if(pj == 3){
				result = "Predator";
			}else if(pj == 4){
				result = "The Big Cheese";
			}else if(pj == 5){
				result = "Renegade";
			}
			return result;
		}
		/// <summary>
		/// Hides the race HUD and shows the results panel, continue button and scoreboard; every
		/// named object must exist in the scene.
		/// </summary>
		private void finishedRace(){
			GameObject.Find ("Lap").renderer.enabled = false;
			GameObject.Find ("pauseButton").renderer.enabled = false;
			GameObject.Find ("pedalBrake").renderer.enabled = false;
			GameObject.Find ("pedalGas").renderer.enabled = false;
			GameObject.Find ("Pos").renderer.enabled = false;
			GameObject.Find ("lapText").renderer.enabled = false;
			GameObject.Find ("posText").renderer.enabled = false;
			GameObject.Find ("midText").renderer.enabled = false;
			GameObject.Find ("finishPlace").renderer.enabled = true;
			GameObject.Find ("finishText").renderer.enabled = true;
			GameObject.Find ("pContinue").renderer.enabled = true;
			GameObject.Find ("pContinue").collider.enabled = true;
			
			
			// Only places 1 to 4 set a text; any other value leaves finishPlace unchanged.
			switch (rc.playerPos){
				case 1:
					GameObject.Find ("finishPlace").GetComponent<TextMesh>().text = "1st place!";
					break;
				case 2:
					GameObject.Find ("finishPlace").GetComponent<TextMesh>().text = "2nd place!";
					break;
				case 3:
					GameObject.Find ("finishPlace").GetComponent<TextMesh>().text = "3rd place";
					break;
				case 4:
					GameObject.Find ("finishPlace").GetComponent<TextMesh>().text = "4th place";
					break;
					
					
			}
			
			//add the lil scoreboard
			for(int i=0;i<4;i++){
				// Appends one "name - mm:ss:hh" line for each of the four result slots.
				GameObject.Find ("finishText").GetComponent<TextMesh>().text += rc.endNames[i] + " - ";
					int curMins = (int)Mathf.Floor(rc.endTimes[i] / 60);
					int curSecs = (int)Mathf.Floor(rc.endTimes[i]) % 60;
					int curMili = (int)Mathf.Floor((rc.endTimes[i] - Mathf.Floor(rc.endTimes[i])) * 100);
				GameObject.Find ("finishText").GetComponent<TextMesh>().text += string.Format("{0:00}:{1:00}:{2:00}", curMins, curSecs, curMili) + "\n";
			}
			
			
			
			// Compared against its starting value later to tell whether anything was unlocked.
			string prompt = "Unlocked ";
			
			//unlocking 
			if(Application.loadedLevelName == "realtrack1"){
				// A top-two finish unlocks the next track and first place unlocks a paint job; the
				// stored flags mean each unlock is announced only once.
				if(rc.playerPos <= 2 && PlayerPrefs.GetInt ("level2U") != 1){
					PlayerPrefs.SetInt("level2U", 1);
					prompt += "Pine Hill";
				}
				if(rc.playerPos == 1 && PlayerPrefs.GetInt ("paint2U") != 1){
					// Joins the two unlock names when both are earned in one race.
					if(prompt != "Unlocked "){prompt += " & ";}
					PlayerPrefs.SetInt("paint2U", 1);
					prompt += "Shark Bite";
				}
			} else if(Application.loadedLevelName == "realtrack2"){
				if(rc.playerPos <= 2 && PlayerPrefs.GetInt ("level3U") != 1){
					PlayerPrefs.SetInt("level3U", 1);
					prompt += "Snowdrift Valley";
				}
				if(rc.playerPos == 1 && PlayerPrefs.GetInt ("paint3U") != 1){
					if(prompt != "Unlocked "){prompt += " & ";}
					PlayerPrefs.SetInt("paint3U", 1);
					prompt += "Bonecrusher";
				}
			} else if(Application.loadedLevelName == "realtrack3"){
				if(rc.playerPos <= 2 && PlayerPrefs.GetInt ("level4U") != 1){
					PlayerPrefs.SetInt("level4U", 1);
					prompt += "Figure Eight Arena";
				}
				if(rc.playerPos == 1 && PlayerPrefs.GetInt ("paint4U") != 1){
					if(prompt != "Unlocked "){prompt += " & ";}
					PlayerPrefs.SetInt("paint4U", 1);
					prompt += "Classified";
				}
			} else if (Application.loadedLevelName == "realtrack4"){
				if(rc.playerPos <= 2 && PlayerPrefs.GetInt ("level5U") != 1){
					PlayerPrefs.SetInt("level5U", 1);
					prompt += "Timber Trail";
				}
				if(rc.playerPos == 1 && PlayerPrefs.GetInt ("paint5U") != 1){
					if(prompt != "Unlocked "){prompt += " & ";}
					PlayerPrefs.SetInt("paint5U", 1);
					prompt += "Predator";
				}
			} else if (Application.loadedLevelName == "realtrack5"){
				if(rc.playerPos <= 2 && PlayerPrefs.GetInt ("level6U") != 1){
					PlayerPrefs.SetInt("level6U", 1);
					prompt += "Frozen Summit";
				}
				if(rc.playerPos == 1 && PlayerPrefs.GetInt ("paint6U") != 1){
					if(prompt != "Unlocked "){prompt += " & ";}
					PlayerPrefs.SetInt("paint6U", 1);
					prompt += "The Big Cheese";
				}
			}
			
			// The sound and text appear only if something new was unlocked this race.
			if(prompt != "Unlocked "){
				prompt += "!";
				audioSource.PlayOneShot(unlockSound, 1.0F);
				GameObject.Find ("unlockText").GetComponent<TextMesh>().text = prompt;
			}
			
			// Writes the unlock flags to disk.
			PlayerPrefs.Save ();
			
		}
		private void resetCar(){
			transform.position = startPos;
			transform.rotation = startRot;
			touchThrottle = 0;
			Debug.Log("reset car");
			
		}
		
		/// <summary>
		/// Per axle, compares how far each wheel's suspension is extended and pushes the two sides
		/// in opposite directions to reduce body roll.
		/// </summary>
		private void antiRoll(){
		WheelHit hit;
		float travelL = 1.0F;
		float travelR = 1.0F;
		
		bool groundedL = WheelFL.GetGroundHit(out hit);
		if(groundedL){
			Vector3 wheelFLLocalSpace = WheelFL.transform.InverseTransformPoint(hit.point);
			// Fraction of suspension extension: the hit point's depth below the collider, minus
			// the radius, divided by suspensionDistance. It stays 1 (fully extended) when the
			// wheel is airborne.
			travelL = (- wheelFLLocalSpace.y - WheelFL.radius) / WheelFL.suspensionDistance;
		}
		
		bool groundedR = WheelFR.GetGroundHit(out hit);
		if(groundedR){
			Vector3 wheelFRLocalSpace = WheelFR.transform.InverseTransformPoint(hit.point);
			travelR = (- wheelFRLocalSpace.y - WheelFR.radius) / WheelFR.suspensionDistance;
		}
		
		// E.g. travelL 0.3 and travelR 0.7 with AntiRoll 5000 give -2000, pushing the compressed
		// left side up by 2000 and the right side down by 2000.
		var antiRollForce = (travelL - travelR) * AntiRoll;
		
		if(groundedL){
			// Force is applied only to grounded wheels, at each wheel's position.
			rigidbody.AddForceAtPosition(WheelFL.transform.up * -antiRollForce, WheelFL.transform.position);
		}
		if(groundedR){
			rigidbody.AddForceAtPosition(WheelFR.transform.up * antiRollForce, WheelFR.transform.position);
		}
		
		// The same calculation for the rear axle.
		float travelL2 = 1.0F;
		float travelR2 = 1.0F;
		
		bool groundedL2 = WheelBL.GetGroundHit(out hit);
		
		if(groundedL2){
			Vector3 wheelBLLocalSpace = WheelBL.transform.InverseTransformPoint(hit.point);
			travelL2 = (- wheelBLLocalSpace.y - WheelBL.radius) / WheelBL.suspensionDistance;
		}
		
		bool groundedR2 = WheelBR.GetGroundHit(out hit);
		
		if(groundedR2){
			Vector3 wheelBRLocalSpace = WheelBR.transform.InverseTransformPoint(hit.point);
			travelR2 = (- wheelBRLocalSpace.y - WheelBR.radius) / WheelBR.suspensionDistance;
		}
		
		var antiRollForce2 = (travelL2 - travelR2) * AntiRoll;
		
		if(groundedL2){
			rigidbody.AddForceAtPosition(WheelBL.transform.up * -antiRollForce2, WheelBL.transform.position);
		}
		if(groundedR2){
			rigidbody.AddForceAtPosition(WheelBR.transform.up * antiRollForce2, WheelBR.transform.position);
		}
	}
}
