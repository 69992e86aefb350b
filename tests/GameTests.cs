/*
 * xUnit tests that load the race track through Game, advance it in 0.02 s ticks and check the
 * karts, race ranking, HUD texts, sound, cameras and menu. xUnit builds a new GameTests for each
 * test, so the constructor empties PlayerPrefs and rebuilds the scene every time, and the unlock
 * and paint-job tests call Load again to reload mid-test. Many tests turn Game.physics off so
 * karts stay where the test puts them and wheel rpm keeps whatever SetRpm wrote. A finished race
 * writes PlayerPrefs.txt in the working folder, which the unlock test reads back.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	MCar player;
	raceController rc;

	public GameTests()
	{
		// DeleteAll empties only the in-memory prefs, so a paint job or unlock from an earlier
		// test does not leak in; the file keeps its old contents until the next Save.
		PlayerPrefs.DeleteAll();
		Load();
	}

	void Load()
	{
		// A test may have turned physics off before calling Load again, so it is reset here;
		// LoadTrack empties the scene and Begin sends Awake, then Start.
		Game.physics = true;
		Game.LoadTrack("realtrack1");
		Game.Begin();
		player = Game.player;
		rc = GameObject.Find("raceController").GetComponent<raceController>();
	}

	static void Run(float seconds)
	{
		// Rounding keeps the count exact despite float division: 3.1 / 0.02 can come out just
		// under 155, and Math.Round makes it 155 ticks.
		for (int i = 0; i < Math.Round(seconds / Game.Step); i++) Game.Tick();
	}

	/// <summary>FR, FL, BR, BL, in the order MCar creates them.</summary>
	static WheelCollider[] Wheels(MCar car)
	{
		// Where(w => w) relies on Object's bool conversion to drop the children without a
		// WheelCollider, such as the body, dust trail, lights and axle.
		return car.transform.Cast<Transform>().Select(t => t.GetComponent<WheelCollider>()).Where(w => w).ToArray();
	}

	/// <summary>
	/// This only holds with Game.physics off; otherwise Game.Physics rewrites every wheel's rpm on
	/// each tick.
	/// </summary>
	static void SetRpm(MCar car, float rpm)
	{
		foreach (WheelCollider w in Wheels(car)) w.rpm = rpm;
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
	static Renderer Shown(string name) { return GameObject.Find(name).renderer; }
	static Collider Checkpoint(int i) { return GameObject.Find("checkpoint" + i).collider; }

	void FinishPlayer()
	{
		// 3.1 s passes the 3 s countdown, after which the player is on the last lap at checkpoint
		// 7, so one trigger on checkpoint 7 finishes the race.
		Run(3.1F);
		player.lap = rc.numLaps;
		player.curCheckpoint = 7;
		player.gameObject.SendMessage("OnTriggerEnter", Checkpoint(7));
	}

	[Fact]
	public void Driving_ThrottleAfterTheStart_SteerAndBrake()
	{
		// At 1 s the countdown is still running, so the player, the first kart at (58, 0, -2), has
		// not moved.
		Run(1);
		Assert.False(player.canGo);
		Assert.Equal(0, Wheels(player)[0].motorTorque);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(58, 0, -2)) < 0.5F);
		// At 3.5 s physics has driven the kart toward checkpoint 0 at about (42.4, 0, 42.4), so z
		// has risen past 0.
		Run(2.5F);
		WheelCollider[] w = Wheels(player);
		Assert.True(w[0].motorTorque > 100 && w[1].motorTorque > 100);
		Assert.Equal(0, w[2].motorTorque);
		Assert.True(player.transform.position.z > 0, player.transform.position.ToString());

		// With physics off, this tick neither moves the kart nor overwrites its wheels, so only
		// the input changes their settings.
		Game.physics = false;
		Input.axes["Horizontal"] = 0.5F;
		Input.buttons.Add("Jump");
		Game.Tick();
		Assert.Equal(15, w[0].steerAngle, 3);
		Assert.Equal(0, w[2].steerAngle);
		Assert.All(w, x => Assert.Equal(2000, x.brakeTorque));
		Assert.False(player.brakeLightL.enabled);

		Input.buttons.Clear();
		// A touch at (10, 10) is near the lower-left corner of the 960 × 640 screen; the test
		// waits two ticks for the lights to come on and two more for them to go off.
		Input.touches = new[] { new Touch { position = new Vector2(10, 10) } };
		Game.Tick();
		Game.Tick();
		Assert.True(player.brakeLightL.enabled && player.brakeLightR.enabled);
		Input.touches = new Touch[0];
		Game.Tick();
		Game.Tick();
		Assert.False(player.brakeLightL.enabled);
	}

	[Fact]
	public void Gearbox_AutomaticShiftsUpOnRpmAndIntoReverse()
	{
		Game.physics = false;
		Run(3.1F);
		// 300 wheel rpm times gear 2's ratio of 6 gives the 1800 motor RPM in the comment below;
		// with physics off the value stays put.
		SetRpm(player, 300);
		Run(10);
		// Gear 2 (ratio 6) at 1800 motor RPM, full efficiency: 100 × 6; gear 1 would give 720.
		Assert.Equal(600, Wheels(player)[0].motorTorque, 0);

		Input.axes["Vertical"] = -1;
		SetRpm(player, 0);
		Run(5);
		Assert.True(Wheels(player)[0].motorTorque < -500);
	}

	[Fact]
	public void Gearbox_PageUpAndDownShiftWithAutomaticOff()
	{
		Game.physics = false;
		player.automatic = false;
		Run(6);
		Assert.Equal(540, Wheels(player)[0].motorTorque, 0);
		// Tick clears keysDown at its end, so each Add is one press lasting one tick; the second
		// press comes 0.5 s after the first.
		Input.keysDown.Add("page up");
		Run(0.5F);
		Input.keysDown.Add("page up");
		Run(2);
		// Gear 2: 100 × 6 × 0.6; the second press fell inside the 1 s lockout.
		Assert.Equal(360, Wheels(player)[0].motorTorque, 0);
		// Shifting down returns to gear 1, which gives the same 540 as before the shifts.
		Input.keysDown.Add("page down");
		Run(3);
		Assert.Equal(540, Wheels(player)[0].motorTorque, 0);
	}

	[Fact]
	public void AI_SteersToWaypoints_TorqueByLevelAgainstThePlayer()
	{
		Game.physics = false;
		MCar ai = Game.karts[1];
		Game.Tick();
		Game.Tick();
		// The AI kart stands at (62, 0, -6) facing +z, and waypoint 0 lies at about (42.4, 0,
		// 42.4), up and to its left, so the local x is negative and the steer angle is 30 times
		// the sine of that bearing.
		Vector3 wp = ai.transform.InverseTransformPoint(GameObject.Find("waypoint0").transform.position);
		Assert.True(wp.x < 0);
		Assert.Equal(30 * wp.x / wp.magnitude, Wheels(ai)[0].steerAngle, 2);
		// AI levels 1, 2 and 3 give torques of 90, 110 and 130 while the player leads.
		Assert.Equal(new[] { 90F, 110F, 130F }, Game.karts.Skip(1).Select(k => k.torque).ToArray());

		// (42, 0, 30) is about 12.4 from checkpoint 0, much closer than any other kart, so with
		// lap and checkpoint equal, raceController's distance tie-break puts this kart first.
		ai.transform.position = new Vector3(42, 0, 30);
		Game.Tick();
		Game.Tick();
		Game.Tick();
		wp = ai.transform.InverseTransformPoint(GameObject.Find("waypoint1").transform.position);
		Assert.Equal(30 * wp.x / wp.magnitude, Wheels(ai)[0].steerAngle, 2);
		Assert.Equal(1, ai.place);
		Assert.Equal(70F, ai.torque);
	}

	[Fact]
	public void Start_CanGoAfterCountdown_PlacesByLapCheckpointDistance()
	{
		Game.physics = false;
		// 2.9 s is just short of the 3 s countdown; the next 0.2 s crosses it.
		Run(2.9F);
		Assert.DoesNotContain(Game.karts, k => k.canGo);
		Run(0.2F);
		Assert.All(Game.karts, k => Assert.True(k.canGo));
		// All karts sit at checkpoint 0, so distance decides: the karts lie about 47.1, 52.2, 54.7
		// and 59.7 from checkpoint 0, in list order.
		Assert.Equal(new[] { 1, 2, 3, 4 }, Game.karts.Select(k => k.place).ToArray());
		Assert.Equal(1, rc.playerPos);

		// These add 1 and 100 to pCalc, so the kart on lap 2 leads, the kart at checkpoint 1 is
		// next, then the player and the first AI by distance.
		Game.karts[3].curCheckpoint = 1;
		Game.karts[2].lap = 2;
		Game.Tick();
		Assert.Equal(new[] { 3, 4, 1, 2 }, Game.karts.Select(k => k.place).ToArray());
		Assert.Equal(Game.karts[2].paintJob, rc.places[1]);
		Assert.Equal(3, rc.playerPos);
	}

	[Fact]
	public void Checkpoints_OnlyTheNextCounts_LapAndHud()
	{
		// Checkpoint 3 is not the next one, so it is ignored; checkpoint 0 is, so it counts.
		player.gameObject.SendMessage("OnTriggerEnter", Checkpoint(3));
		Assert.Equal(0, player.curCheckpoint);
		player.gameObject.SendMessage("OnTriggerEnter", Checkpoint(0));
		Assert.Equal(1, player.curCheckpoint);
		player.curCheckpoint = 0;

		// The cap of 2000 ticks is 40 s of game time; physics drives the kart round all 8
		// checkpoints.
		for (int i = 0; i < 2000 && player.lap == 1; i++) Game.Tick();
		Assert.Equal(2, player.lap);
		Assert.Equal(0, player.curCheckpoint);
		// One more tick lets the HUD show the new lap: 2 of the 2 laps LoadTrack set, a race time
		// of 00:1x and a lap time under 10 s.
		Game.Tick();
		Assert.Equal("2/2", Text("lapText"));
		Assert.Equal(player.place + "/4", Text("posText"));
		Assert.Matches(@"^00:1\d:\d\d\n00:00:0\d$", Text("midText"));
	}

	[Fact]
	public void Finish_ResultsBoardAndTheKartTurnsAI()
	{
		// The cap of 5000 ticks is 100 s; once finished, the player loses control and the kart is
		// handed to the AI.
		for (int i = 0; i < 5000 && player.controllable; i++) Game.Tick();
		Assert.True(player.ai);
		Assert.Equal(rc.playerPos, rc.tDone);
		Assert.StartsWith(new[] { "1st", "2nd", "3rd", "4th" }[rc.playerPos - 1], Text("finishPlace"));
		string[] rows = Text("finishText").TrimEnd().Split('\n');
		Assert.Equal(4, rows.Length);
		Assert.Equal(player.namer(0) + " - ", rows[rc.playerPos - 1].Substring(0, 13));
		// The times are zero-padded, so sorting the last 8 characters as text sorts the rows by
		// time.
		Assert.Equal(rows.OrderBy(r => r.Substring(r.Length - 8)), rows);
		Assert.All(rows, r => Assert.Matches(@"^[A-Z][a-zA-Z ]+ - \d\d:\d\d:\d\d$", r));
		Assert.False(Shown("lapText").enabled || Shown("Lap").enabled || Shown("posText").enabled);
		Assert.True(Shown("pContinue").enabled && GameObject.Find("pContinue").collider.enabled && Shown("finishText").enabled);
		// After the finish the chase camera is set higher and slower: height 5 and snap time 3,
		// against 2 and 0.3 before.
		CarSmoothFollow camera = GameObject.Find("Camera").GetComponent<CarSmoothFollow>();
		Assert.Equal(5F, camera.height);
		Assert.Equal(3F, camera.rotationSnapTime);
	}

	[Fact]
	public void Finish_AKartThatLapsAgainIsNotRecordedAgain()
	{
		Run(3.1F);
		MCar kart = Game.karts[1];
		// With the kart on the last lap, each trigger of checkpoint 7 completes a lap; tDone must
		// count the kart only once.
		kart.lap = rc.numLaps;
		for (int i = 0; i < 2; i++)
		{
			kart.curCheckpoint = 7;
			kart.gameObject.SendMessage("OnTriggerEnter", Checkpoint(7));
		}
		Assert.Equal(1, rc.tDone);
	}

	[Fact]
	public void Unlocks_SavedOnceWithThePrompt()
	{
		FinishPlayer();
		Assert.Equal("1st place!", Text("finishPlace"));
		Assert.Equal("Unlocked Pine Hill & Shark Bite!", Text("unlockText"));
		Assert.Equal("unlock", player.GetComponent<AudioSource>().lastPlayed.name);
		Assert.Contains("level2U=1", System.IO.File.ReadAllText("PlayerPrefs.txt"));

		// Load does not clear prefs, so the unlock saved above is still there; the rebuilt scene
		// has a new AudioSource with nothing played.
		Load();
		FinishPlayer();
		Assert.Equal("", Text("unlockText"));
		Assert.Null(player.GetComponent<AudioSource>().lastPlayed);
	}

	[Fact]
	public void WrongWay_AfterOneSecondFacingAway_ClearedWhenFacing()
	{
		Game.physics = false;
		// Turned 180 degrees, the kart faces -z, away from checkpoint 0 ahead at z ≈ 42; with
		// physics off it stays that way.
		player.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
		Run(0.9F);
		Assert.False(Shown("wrongWay").enabled);
		Run(0.2F);
		Assert.True(Shown("wrongWay").enabled);
		player.transform.rotation = Quaternion.identity;
		Game.Tick();
		Assert.False(Shown("wrongWay").enabled);
	}

	[Fact]
	public void StuckKart_ReturnsToTheLastSavedPoint()
	{
		// After 12 s of driving, the kart has passed its start at z = -2, so where it returns to
		// (z > 5) is not the starting grid.
		Run(12);
		Game.physics = false;
		Vector3 lifted = player.transform.position + new Vector3(0, 3, 0);
		player.transform.position = lifted;
		player.rigidbody.velocity = Vector3.zero;
		Run(4.9F);
		Assert.Equal(lifted, player.transform.position);
		Run(0.2F);
		Vector3 back = player.transform.position;
		Assert.Equal(0, back.y);
		Assert.True(back.z > 5 && Vector3.Distance(back, lifted) > 1);
	}

	[Fact]
	public void PaintJobs_PlayerTakesTheSavedOne_AIKeepsItsOwn()
	{
		// This is set after the constructor's DeleteAll and before Load, so the new player kart
		// reads it.
		PlayerPrefs.SetInt("PaintJob", 4);
		Load();
		Assert.Equal("paint4", player.transform.FindChild("basictruck").FindChild("body").renderer.material.name);
		Assert.Equal("paint2", Game.karts[2].transform.FindChild("basictruck").FindChild("body").renderer.material.name);
		Assert.Equal("The Big Cheese", player.namer(4));
		Assert.Equal("", player.namer(6));
	}

	[Fact]
	public void KartEffects_PitchImpactDustAntiRoll()
	{
		Game.physics = false;
		AudioSource audio = player.GetComponent<AudioSource>();
		SetRpm(player, 1500F / 9);
		Run(8);
		Assert.Equal(2, audio.pitch, 2);
		Assert.True(audio.isPlaying);

		// A relative speed of 1.4 stays silent, while 2 plays the impact clip at volume 200.
		player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(1.4F, 0, 0) });
		Assert.Null(audio.lastPlayed);
		player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(2, 0, 0) });
		Assert.Equal(player.impact, audio.lastPlayed);
		Assert.Equal(200, audio.lastVolume);

		ParticleEmitter dust = player.transform.FindChild("Dust Trail").GetComponent<ParticleEmitter>();
		// With physics off, the velocity set here is what the kart reads on the next tick: 11
		// raises dust, 9 does not.
		player.rigidbody.velocity = new Vector3(0, 0, 11);
		Game.Tick();
		Assert.True(dust.emit);
		player.rigidbody.velocity = new Vector3(0, 0, 9);
		Game.Tick();
		Assert.False(dust.emit);

		Assert.Equal(0, player.rigidbody.angularVelocity.z);
		player.transform.rotation = Quaternion.AngleAxis(20, Vector3.forward);
		Game.Tick();
		// The kart leans onto its left wheels; the push rolls it back.
		Assert.True(player.rigidbody.angularVelocity.z < -100);
	}

	[Fact]
	public void ChaseCamera_FollowsBehindAndAbove()
	{
		// The camera aims for a point 6 behind and 2 above the kart, in the kart's frame; the
		// bounds leave room for its lag.
		Run(10);
		Vector3 cam = player.transform.InverseTransformPoint(GameObject.Find("Camera").transform.position);
		Assert.True(cam.z < -2 && cam.z > -15 && cam.y > 1, cam.ToString());
	}

	[Fact]
	public void Axle_AtTheWheelsMeanHeight_TiltedByTheirDifference()
	{
		Transform axle = player.transform.FindChild("axle");
		// The left wheel now sits at 0.35 and the right at 0.25, so their mean is 0.3.
		player.wheelFL.localPosition = new Vector3(-0.6F, 0.35F, 0.8F);
		// The message goes straight to the axle, so no tick runs and nothing else moves.
		axle.gameObject.SendMessage("FixedUpdate");
		Assert.Equal(0.3F, axle.localPosition.y, 4);
		Assert.Equal(0.8F, axle.localPosition.z, 4);
		// 0.1 higher on the left tilts it 0.9 degrees down to the right, with no yaw.
		Vector3 across = axle.localRotation * Vector3.forward;
		Assert.Equal(-Math.Sin(0.9 * Math.PI / 180), across.y, 4);
		Assert.Equal(0, across.z, 4);
	}

	[Fact]
	public void MenuCamera_EasesToItsTarget()
	{
		Transform camera = Game.LoadMenu();
		Game.Begin();
		Game.Tick();
		// The camera starts at (20, 10, -30) and its target is at (0, 5, -10), so one tick closes
		// 10% of the gap: (-2, -0.5, 2).
		Assert.Equal(new Vector3(18, 9.5F, -28).ToString(), camera.position.ToString());
		Run(3);
		// If each tick keeps closing 10%, 150 ticks leave 0.9^150 of the 28.7-unit gap, far under
		// 0.01.
		Assert.True(Vector3.Distance(camera.position, new Vector3(0, 5, -10)) < 0.01F);
	}

	[Fact]
	public void TextShaker_ScalePulsesAroundTheStart()
	{
		Game.LoadMenu();
		Transform title = GameObject.Find("title").transform;
		Game.Begin();
		float min = 9, max = 0;
		for (int i = 0; i < 100; i++)
		{
			Game.Tick();
			Assert.Equal(1, title.localScale.z);
			Assert.Equal(title.localScale.x, title.localScale.y);
			min = Math.Min(min, title.localScale.x);
			max = Math.Max(max, title.localScale.x);
		}
		// The scale must stay within 0.125 of 1 yet swing by more than 0.2 over these 2 s.
		Assert.True(min >= 0.875F && max <= 1.125F && max - min > 0.2F);
	}
}
