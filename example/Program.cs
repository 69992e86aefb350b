using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the engine's part on the stand-in in stubs/UnityEngine: builds a track or the menu in
/// code, sends the engine's messages, holds the player's throttle and prints what a player sees.
/// The tests drive the same scene and loop.
/// </summary>
public static class Game
{
	public const float Step = 0.02F;
	/// <summary>The stand-in for physics; off, karts only move where a test puts them.</summary>
	public static bool physics = true;
	public static MCar player;
	public static List<MCar> karts = new List<MCar>();
	static HashSet<(MCar, MCar)> touching = new HashSet<(MCar, MCar)>();

	public static void Main(string[] args)
	{
		string level = args.Length > 0 ? args[0] : "realtrack1";
		if (level == "menu")
		{
			Transform camera = LoadMenu(), title = GameObject.Find("title").transform;
			Begin();
			for (int i = 1; i <= 150; i++)
			{
				Tick();
				if (i % 25 == 0) Console.WriteLine("t={0:F1}s camera at {1}, title scale {2} rotation {3}", Time.timeSinceLevelLoad, camera.position, title.localScale, title.rotation);
			}
			return;
		}
		LoadTrack(level);
		Begin();
		int lap = 0;
		while (player.controllable && Time.timeSinceLevelLoad < 600)
		{
			Tick();
			if (player.lap != lap && player.controllable)
			{
				lap = player.lap;
				Console.WriteLine("HUD  lap {0}  place {1}  {2}", player.guiText.text, player.guiTextRight.text, player.guiTextMid.text.Replace("\n", " lap "));
			}
		}
		foreach (string name in new[] { "finishPlace", "finishText", "unlockText" })
		{
			Console.WriteLine(GameObject.Find(name).GetComponent<TextMesh>().text.TrimEnd());
		}
		AudioSource audio = player.GetComponent<AudioSource>();
		Console.WriteLine("sound: " + (audio.lastPlayed ? audio.lastPlayed.name : "engine"));
	}

	/// <summary>A closed route of 8 checkpoints on a circle, the HUD and four karts; the player is karts[0].</summary>
	public static void LoadTrack(string level)
	{
		Application.LoadLevel(level);
		ResetInput();
		Input.axes["Vertical"] = 1;
		karts.Clear();
		touching.Clear();
		new GameObject("raceController").AddComponent<raceController>().numLaps = 2;
		new GameObject("wrongWay").AddComponent<Renderer>().enabled = false;
		foreach (string name in new[] { "Lap", "pauseButton", "pedalBrake", "pedalGas", "Pos", "lapText", "posText", "midText", "finishPlace", "finishText", "unlockText", "pContinue" })
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Renderer>().enabled = !name.StartsWith("finish") && !name.StartsWith("unlock") && name != "pContinue";
			if (name.EndsWith("Text") || name == "finishPlace") go.AddComponent<TextMesh>();
		}
		GameObject.Find("pContinue").AddComponent<Collider>().enabled = false;

		Transform checkpoints = new GameObject("checkpoints").transform, waypoints = new GameObject("waypoints").transform;
		for (int i = 0; i < 8; i++)
		{
			float a = (i + 1) * Mathf.PI / 4;
			Vector3 p = new Vector3(60 * (float)Math.Cos(a), 0, 60 * Mathf.Sin(a));
			GameObject cp = Child("checkpoint" + i, checkpoints, p);
			cp.AddComponent<Collider>();
			cp.AddComponent<checkpoint>();
			Child("waypoint" + i, waypoints, p);
		}

		Material[] paints = new Material[8];
		for (int i = 0; i < 8; i++) paints[i] = new Material { name = "paint" + i };
		AudioClip impact = new AudioClip { name = "impact" }, unlock = new AudioClip { name = "unlock" };
		for (int i = 0; i < 4; i++)
		{
			GameObject go = new GameObject(i == 0 ? "player" : "ai" + i);
			Transform t = go.transform;
			t.position = new Vector3(i % 2 == 0 ? 58 : 62, 0, -2 - 4 * i);
			go.AddComponent<Rigidbody>();
			MCar car = go.AddComponent<MCar>();
			car.paintJobs = paints;
			car.impact = impact;
			car.unlockSound = unlock;
			car.checkpointContainer = checkpoints;
			car.waypointContainer = waypoints;
			Child("body", Child("basictruck", t, Vector3.zero).transform, Vector3.zero).AddComponent<Renderer>();
			Child("Dust Trail", t, Vector3.zero).AddComponent<ParticleEmitter>();
			car.wheelFL = Child("wheelFL", t, new Vector3(-0.6F, 0.25F, 0.8F)).transform;
			car.wheelFR = Child("wheelFR", t, new Vector3(0.6F, 0.25F, 0.8F)).transform;
			car.wheelBL = Child("wheelBL", t, new Vector3(-0.6F, 0.25F, -0.8F)).transform;
			car.wheelBR = Child("wheelBR", t, new Vector3(0.6F, 0.25F, -0.8F)).transform;
			car.brakeLightL = Child("brakeLightL", t, new Vector3(-0.4F, 0.5F, -1)).AddComponent<Renderer>();
			car.brakeLightR = Child("brakeLightR", t, new Vector3(0.4F, 0.5F, -1)).AddComponent<Renderer>();
			Axel axle = Child("axle", t, new Vector3(0, 0.25F, 0.8F)).AddComponent<Axel>();
			axle.LWheel = car.wheelFL;
			axle.RWheel = car.wheelFR;
			if (i == 0)
			{
				player = car;
				go.AddComponent<AudioSource>();
				car.guiText = GameObject.Find("lapText").GetComponent<TextMesh>();
				car.guiTextRight = GameObject.Find("posText").GetComponent<TextMesh>();
				car.guiTextMid = GameObject.Find("midText").GetComponent<TextMesh>();
			}
			else
			{
				car.controllable = false;
				car.ai = true;
				car.aiLevel = i;
				car.paintJob = i;
			}
			karts.Add(car);
		}
		new GameObject("Camera").AddComponent<CarSmoothFollow>().target = player.transform;
	}

	/// <summary>The menu: a camera easing to its target and a shaking title. Returns the camera.</summary>
	public static Transform LoadMenu()
	{
		Application.LoadLevel("menu");
		ResetInput();
		Transform target = new GameObject("cameraTarget").transform;
		target.position = new Vector3(0, 5, -10);
		target.rotation = Quaternion.Euler(20, 0, 0);
		MenuCamera camera = new GameObject("Camera").AddComponent<MenuCamera>();
		camera.targetPosition = target;
		camera.transform.position = new Vector3(20, 10, -30);
		new GameObject("title").AddComponent<textshaker>();
		return camera.transform;
	}

	/// <summary>Awake to every object of the scene, then Start, as a loaded scene gets them.</summary>
	public static void Begin()
	{
		Send("Awake");
		Send("Start");
	}

	/// <summary>One 0.02 s step: FixedUpdate, the physics stand-in, Update, LateUpdate.</summary>
	public static void Tick()
	{
		Time.time += Step;
		Time.deltaTime = Step;
		Send("FixedUpdate");
		if (physics) Physics();
		Send("Update");
		Send("LateUpdate");
		Input.keysDown.Clear();
	}

	static void Send(string message)
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (go.active) go.SendMessage(message);
		}
	}

	/// <summary>
	/// Stands in for the physics engine: each kart speeds up with its wheels' motor torque (less a
	/// drag of 1/s), heads for its next checkpoint and gets OnTriggerEnter on reaching it; its
	/// wheels turn at the matching rpm. Karts that come within a kart's length collide.
	/// </summary>
	static void Physics()
	{
		foreach (MCar kart in karts)
		{
			Transform t = kart.transform;
			List<WheelCollider> wheels = new List<WheelCollider>();
			float torque = 0;
			foreach (Transform child in t)
			{
				WheelCollider w = child.GetComponent<WheelCollider>();
				if (w) { wheels.Add(w); torque += w.motorTorque; }
			}
			float speed = Vector3.Dot(kart.rigidbody.velocity, t.rotation * Vector3.forward);
			speed += (torque * 0.05F - speed) * Step;
			Transform next = kart.checkpointContainer.GetChild(kart.curCheckpoint);
			Vector3 to = next.position - t.position;
			to.y = 0;
			if (to.magnitude > 0.01F) t.rotation = Quaternion.AngleAxis((float)(Math.Atan2(to.x, to.z) * 180 / Math.PI), Vector3.up);
			t.position = t.position + to.normalized * speed * Step;
			if (speed * Step >= to.magnitude) kart.gameObject.SendMessage("OnTriggerEnter", next.collider);
			kart.rigidbody.velocity = t.rotation * Vector3.forward * speed;
			foreach (WheelCollider w in wheels) w.rpm = speed / (2 * Mathf.PI * w.radius) * 60;
		}
		for (int i = 0; i < karts.Count; i++)
		{
			for (int j = i + 1; j < karts.Count; j++)
			{
				MCar a = karts[i], b = karts[j];
				bool near = Vector3.Distance(a.transform.position, b.transform.position) < 2;
				if (near && touching.Add((a, b)))
				{
					a.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = a.rigidbody.velocity - b.rigidbody.velocity });
					b.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = b.rigidbody.velocity - a.rigidbody.velocity });
				}
				else if (!near) touching.Remove((a, b));
			}
		}
	}

	static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	static void ResetInput()
	{
		Input.axes.Clear();
		Input.buttons.Clear();
		Input.touches = new Touch[0];
		Input.acceleration = Vector3.zero;
	}
}
