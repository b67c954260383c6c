// Stand-in for the game engine's objects and components (UnityEngine): game objects, transforms,
// scripts, colliders, sound, animation, cameras and materials. Output goes to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }
		/// <summary>
		/// Only null tests false here. Unity's conversion also tests false for a destroyed object,
		/// and Destroy here never marks one.
		/// </summary>
		public static implicit operator bool(Object o) => o is not null;
		/// <summary>
		/// Only a GameObject can be destroyed here; the cast throws for a component. Unity also
		/// destroys components.
		/// </summary>
		public static void Destroy(Object obj, float delay) { Engine.s_doomed.Add(((GameObject)obj, Time.time + delay)); }
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public class GameObject : Object {
		public bool active = true;
		public readonly Transform transform;
		internal readonly List<Component> m_components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			Engine.s_objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public Renderer renderer => GetComponent<Renderer>();
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string type) => AddComponent(Type.GetType("UnityEngine." + type));

		Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour b) Engine.s_scripts.Add(b);
			return c;
		}

		public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

		public void SendMessage(string method, object value, SendMessageOptions options) {
			foreach (var b in m_components.OfType<MonoBehaviour>().ToList())
				b.Call(method, value);
		}

		public static GameObject Find(string name) => Engine.s_objects.FirstOrDefault(o => o.active && o.name == name);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name => gameObject.name;
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public GUIText guiText => GetComponent<GUIText>();
		public Camera camera => GetComponent<Camera>();
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		/// <summary>
		/// Inactive children are searched here too, unlike Unity, whose default leaves them out.
		/// </summary>
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => transform.Below().SelectMany(t => t.gameObject.m_components.OfType<T>()).ToArray();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_awake, m_started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			var c = new Coroutine { m_routine = routine, m_owner = this };
			c.Step();
			if (!c.m_done) Engine.s_coroutines.Add(c);
			return c;
		}

		// Calls the named method when this script has one, with the value when it takes one.
		internal object Call(string method, object value = null) {
			var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m?.Invoke(this, m.GetParameters().Length > 0 ? new[] { value } : null);
		}
	}

	public class Transform : Component, IEnumerable {
		Transform m_parent;
		readonly List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// Keeps the world position and rotation, as the engine does.
		public Transform parent {
			get => m_parent;
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				value?.m_children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition);
			set {
				if (m_parent == null) { localPosition = value; return; }
				Vector3 s = m_parent.lossyScale;
				localPosition = Vector3.Scale(m_parent.rotation.inverse * (value - m_parent.position), new Vector3(1 / s.x, 1 / s.y, 1 / s.z));
			}
		}

		public Quaternion rotation {
			get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
			set => localRotation = m_parent == null ? value : m_parent.rotation.inverse * value;
		}

		public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
		internal IEnumerable<Transform> Below() => m_children.SelectMany(c => c.Below()).Prepend(this);
	}

	// A box round its transform's position, as large as its lossyScale; it does not turn.
	public class Collider : Component {
		public bool isTrigger;
		internal Vector3 min => transform.position - Half;
		internal Vector3 max => transform.position + Half;
		Vector3 Half => Vector3.Scale(transform.lossyScale, new Vector3(0.5f, 0.5f, 0.5f));

		internal bool Overlaps(Collider c, bool upright = true) {
			for (int i = 0; i < 3; i += upright ? 1 : 2)
				if (min[i] >= c.max[i] || max[i] <= c.min[i]) return false;
			return true;
		}
	}

	public class CharacterController : Collider {
		public Vector3 velocity;
		readonly HashSet<Collider> m_touching = new HashSet<Collider>();

		/// <summary>
		/// Worked out afresh from the colliders below on each read, unlike Unity, where it reports
		/// ground contact during the last Move.
		/// </summary>
		public bool isGrounded => min.y - Floor() <= Engine.Skin;

		// The top of the highest solid collider below this one (or at most a skin above its bottom).
		float Floor() {
			float floor = float.NegativeInfinity;
			foreach (var c in Engine.Colliders())
				if (c != this && !c.isTrigger && Overlaps(c, false) && c.max.y <= min.y + Engine.Skin)
					floor = MathF.Max(floor, c.max.y);
			return floor;
		}

		// A solid collider taller than a skin above its bottom blocks the sideways part; one below stops the fall.
		public void Move(Vector3 motion) {
			Vector3 from = transform.position, to = from + motion;
			transform.position = new Vector3(to.x, from.y, to.z);
			if (Engine.Colliders().Any(c => c != this && !c.isTrigger && Overlaps(c) && c.max.y > min.y + Engine.Skin)) {
				to = new Vector3(from.x, to.y, from.z);
				transform.position = from;
			}
			if (motion.y < 0)
				to.y = MathF.Max(to.y, Floor() + from.y - min.y);
			transform.position = to;
			velocity = (to - from) / Time.deltaTime;
			foreach (var c in Engine.Colliders().Where(c => c.isTrigger)) {
				if (!Overlaps(c)) m_touching.Remove(c);
				else if (m_touching.Add(c)) c.gameObject.SendMessage("OnTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		bool m_mute;

		public bool mute {
			get => m_mute;
			set {
				if (value != m_mute) Console.WriteLine($"{name} mute {value}");
				m_mute = value;
			}
		}

		public void Play() {
			if (!m_mute) Console.WriteLine($"{name} plays {clip?.name} volume {volume:F2} pitch {pitch:F2}");
		}

		public void Stop() { Console.WriteLine($"{name} stops"); }
	}

	public class Animation : Behaviour {
		public void Play() { Console.WriteLine($"{name} animation plays"); }
		public void Stop() { Console.WriteLine($"{name} animation stops"); }
	}

	public class GUIText : Behaviour {
		public string text { set => Console.WriteLine(value); }
	}

	public class Camera : Behaviour {
		public RenderTexture targetTexture;
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Material : Object {
		public Texture mainTexture;
		public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public void SetColor(string property, Color colour) { colors[property] = colour; }
		public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
	}

	public class Texture : Object {
	}

	public enum FilterMode { Bilinear, Point }

	public class RenderTexture : Texture {
		public readonly int width, height;
		public FilterMode filterMode;
		/// <summary>
		/// The depth is ignored here, unlike Unity, which gives the texture a depth buffer of that
		/// many bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}
}
