// Stand-in for the game engine itself (UnityEngine): the frame loop, coroutines, level loading,
// time, input, physics and logging. The host hands it the keys of each frame and the level builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class SerializeField : Attribute {
	}

	public class RequireComponent : Attribute {
		/// <summary>
		/// The type is ignored here, unlike Unity, which adds the required component when the
		/// script is added.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	public static class Engine {
		internal const float Skin = 0.05f;
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_scripts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<(GameObject, float)> s_doomed = new List<(GameObject, float)>();
		internal static string s_pendingLevel;
		public static Action<string> builder;
		public static bool quit;

		internal static IEnumerable<Collider> Colliders() =>
			s_objects.Where(o => o.active).SelectMany(o => o.m_components.OfType<Collider>()).ToList();

		// Every object goes, then the host's builder makes the named level.
		public static void Load(string level) {
			Console.WriteLine("Loading level " + level);
			s_objects.Clear();
			s_scripts.Clear();
			s_coroutines.Clear();
			s_doomed.Clear();
			builder(level);
		}

		public static void Frame(HashSet<KeyCode> keys, float mouseX) {
			Input.s_before = Input.s_held;
			Input.s_held = keys;
			Input.s_mouseX = mouseX;
			Time.time += Time.deltaTime;

			// Awake runs here at the start of the first frame after a script is added, unlike
			// Unity, which calls it as the script is added to an active object.
			foreach (var b in s_scripts.ToList())
				if (b.gameObject.active && !b.m_awake) {
					b.m_awake = true;
					b.Call("Awake");
				}
			foreach (var b in s_scripts.ToList()) {
				if (!b.enabled || !b.gameObject.active) continue;
				if (!b.m_started) {
					b.m_started = true;
					if (b.Call("Start") is IEnumerator routine) b.StartCoroutine(routine);
				}
				b.Call("Update");
			}
			foreach (var c in s_coroutines.ToList()) {
				if (!c.m_owner.gameObject.active) c.m_done = true;
				else if (c.Ready) c.Step();
			}
			s_coroutines.RemoveAll(c => c.m_done);

			foreach (var (o, due) in s_doomed.Where(d => d.Item2 <= Time.time).ToList()) {
				s_doomed.Remove((o, due));
				foreach (var t in o.transform.Below()) {
					s_objects.Remove(t.gameObject);
					s_scripts.RemoveAll(b => b.gameObject == t.gameObject);
				}
				o.transform.parent = null;
			}

			if (s_pendingLevel != null) {
				string level = s_pendingLevel;
				s_pendingLevel = null;
				Load(level);
			}
		}
	}

	public class Coroutine {
		internal IEnumerator m_routine;
		internal MonoBehaviour m_owner;
		internal bool m_done;
		float m_due, m_stepped = -1;

		// Never twice in one frame; a yielded Coroutine when it has ended, WaitForSeconds when due.
		internal bool Ready => m_stepped < Time.time && (m_routine.Current is Coroutine c ? c.m_done : Time.time >= m_due - 1e-4f);

		// Runs on to the next yield.
		internal void Step() {
			m_stepped = Time.time;
			if (!m_routine.MoveNext()) m_done = true;
			else if (m_routine.Current is WaitForSeconds w) m_due = Time.time + w.m_seconds;
		}
	}

	public class WaitForSeconds {
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public static class Time {
		/// <summary>
		/// A fixed step of 1/30 second here, unlike Unity, where deltaTime varies from frame to
		/// frame.
		/// </summary>
		public const float deltaTime = 1f / 30;
		public static float time { get; internal set; }
	}

	public enum KeyCode { W, A, S, D, UpArrow, DownArrow, Space, Mouse0 }

	public static class Input {
		internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_before = new HashSet<KeyCode>();
		internal static float s_mouseX;

		public static bool GetKey(KeyCode key) => s_held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_held.Contains(key) && !s_before.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool anyKeyDown => s_held.Any(k => !s_before.Contains(k));

		public static float GetAxis(string axis) {
			if (axis == "Mouse X") return s_mouseX;
			if (axis == "Vertical") return Pair(KeyCode.W, KeyCode.UpArrow) - Pair(KeyCode.S, KeyCode.DownArrow);
			// Horizontal reads only D and A here, and neither axis is smoothed. Unity's default
			// input also takes the arrow keys and eases keyboard axes.
			return Pair(KeyCode.D, KeyCode.D) - Pair(KeyCode.A, KeyCode.A);
		}

		static float Pair(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;
	}

	public static class Application {
		// Takes effect at the end of the frame.
		public static void LoadLevel(string level) { Engine.s_pendingLevel = level; }
		public static void Quit() { Engine.quit = true; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void DrawRay(Vector3 start, Vector3 direction) { }
	}

	public static class Random {
		/// <summary>
		/// Seeded with 1 here, so every run draws the same numbers, unlike Unity, which seeds at
		/// random.
		/// </summary>
		static readonly System.Random s_random = new System.Random(1);
		public static int Range(int min, int max) => s_random.Next(min, max);
		public static float Range(float min, float max) => min + (float)s_random.NextDouble() * (max - min);
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
		public Transform transform => collider.transform;
	}

	public static class Physics {
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(origin, direction, out hit, float.PositiveInfinity);

		// The nearest collider that the ray enters within maxDistance; one that holds the origin is passed.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
			hit = default;
			direction = direction.normalized;
			foreach (var c in Engine.Colliders()) {
				Vector3 min = c.min, max = c.max;
				float near = 0, far = maxDistance;
				bool inside = true;
				for (int i = 0; i < 3; i++) {
					inside &= origin[i] >= min[i] && origin[i] <= max[i];
					if (direction[i] == 0) {
						if (origin[i] < min[i] || origin[i] > max[i]) near = float.PositiveInfinity;
						continue;
					}
					float a = (min[i] - origin[i]) / direction[i], b = (max[i] - origin[i]) / direction[i];
					near = MathF.Max(near, MathF.Min(a, b));
					far = MathF.Min(far, MathF.Max(a, b));
				}
				if (!inside && near <= far && (hit.collider == null || near < hit.distance))
					hit = new RaycastHit { collider = c, distance = near };
			}
			return hit.collider != null;
		}
	}
}
