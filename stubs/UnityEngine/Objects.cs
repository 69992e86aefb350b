// A stand-in for the Unity engine, not the engine: scene objects, components and a transform
// hierarchy with the members the scripts call. There is no renderer, sound device or physics
// engine: those components only hold what the scripts and the host set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		/// <summary>
		/// True for any non-null reference, unlike Unity, where a destroyed object also tests
		/// false.
		/// </summary>
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !ReferenceEquals(a, b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			// Inactive GameObjects and their components are included, unlike Unity, which returns
			// only active objects.
			return GameObject.scene.Concat<Object>(GameObject.scene.SelectMany(go => go.components)).Where(type.IsInstanceOfType).ToArray();
		}
	}

	/// <summary>An object of the loaded scene; the scene is the list that Find searches.</summary>
	public sealed class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			AddComponent(typeof(Transform));
			scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			// No Awake is sent here, unlike Unity, which calls Awake on a new MonoBehaviour during
			// AddComponent; the host sends Awake and Start to the whole scene.
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

		/// <summary>
		/// Inactive objects are found too, unlike Unity's GameObject.Find, which returns only
		/// active ones.
		/// </summary>
		public static GameObject Find(string name) { return scene.Find(go => go.name == name); }

		/// <summary>Calls the method of that name, private ones too, on every component that has one.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// With no receiver nothing happens, unlike Unity, whose default option logs an error.
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m != null)
				{
					m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
	}

	public class MonoBehaviour : Component { }

	/// <summary>Position and rotation relative to the parent (scale is not passed down).</summary>
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value) value.children.Add(this);
			}
		}

		public Vector3 position
		{
			get { return parent ? parent.position + parent.rotation * localPosition : localPosition; }
			set { localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value; }
		}

		public Quaternion rotation
		{
			get { return parent ? parent.rotation * localRotation : localRotation; }
			set { localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 InverseTransformPoint(Vector3 point) { return Quaternion.Inverse(rotation) * (point - position); }
		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
		public Transform FindChild(string name) { return children.Find(c => c.name == name); }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Material : Object { }

	public class AudioClip : Object { }

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	/// <summary>No sound device: it keeps what it was last asked to play.</summary>
	public class AudioSource : Component
	{
		public float pitch = 1;
		public bool isPlaying;
		public AudioClip lastPlayed;
		public float lastVolume;
		public void Play() { isPlaying = true; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastPlayed = clip; lastVolume = volumeScale; }
	}

	/// <summary>No physics engine: a push at a point adds to velocity and angularVelocity.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			// Mass and inertia are ignored: the force adds force × fixedDeltaTime to velocity as
			// if the mass were 1, and the torque goes straight into angularVelocity, unlike Unity,
			// which divides by the mass and the inertia tensor.
			velocity = velocity + force * Time.fixedDeltaTime;
			angularVelocity = angularVelocity + Vector3.Cross(position - transform.position, force) * Time.fixedDeltaTime;
		}
	}

	public struct JointSpring
	{
		public float spring, damper;
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, asymptoteSlip, asymptoteValue, stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
	}

	/// <summary>Holds the wheel settings; rpm is set by the host. The ground is flat at y = 0.</summary>
	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle, rpm, radius, suspensionDistance, mass;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;

		public bool GetGroundHit(out WheelHit hit)
		{
			Vector3 p = transform.position;
			hit = new WheelHit { point = new Vector3(p.x, 0, p.z) };
			return p.y <= radius + suspensionDistance;
		}
	}
}
