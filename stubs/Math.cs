// Stand-in for the game engine's math types (UnityEngine): vectors, rotations, colours and Mathf.
using System;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator *(float f, Vector3 a) => a * f;
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		/// <summary>
		/// This indexer is read-only and internal here, and any index other than 0 or 1 gives z.
		/// Unity's allows setting and throws for an index out of range.
		/// </summary>
		internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Vector2 {
		public float x, y;
		public static implicit operator Vector2(Vector3 v) => new Vector2 { x = v.x, y = v.y };
		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public void SetLookRotation(Vector3 view, Vector3 up) { this = LookRotation(view, up); }
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		// The rotation whose z axis is f and whose y axis leans to up; looking along up, x stays world right.
		public static Quaternion LookRotation(Vector3 f, Vector3 up) {
			f = f.normalized;
			Vector3 r = Vector3.Cross(up, f).normalized;
			if (r.magnitude == 0) r = Vector3.right;
			Vector3 u = Vector3.Cross(f, r);
			float t = r.x + u.y + f.z, s;
			if (t > 0) { s = MathF.Sqrt(t + 1) * 2; return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
			if (r.x > u.y && r.x > f.z) { s = MathF.Sqrt(1 + r.x - u.y - f.z) * 2; return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
			if (u.y > f.z) { s = MathF.Sqrt(1 + u.y - r.x - f.z) * 2; return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s); }
			s = MathF.Sqrt(1 + f.z - r.x - u.y) * 2;
			return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
		}

		public static Quaternion AngleAxis(float degrees, Vector3 axis) {
			float half = degrees * MathF.PI / 360;
			Vector3 a = axis.normalized * MathF.Sin(half);
			return new Quaternion(a.x, a.y, a.z, MathF.Cos(half));
		}

		// Turns along the shortest arc by at most maxDegrees.
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegrees) {
			float half = MathF.Acos(MathF.Min(1, MathF.Abs(Dot(from, to))));
			float angle = half * 360 / MathF.PI;
			if (angle <= maxDegrees) return to;
			float t = maxDegrees / angle;
			return Mix(from, to, MathF.Sin((1 - t) * half), MathF.Sin(t * half));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp(t, 0, 1);
			return Mix(a, b, 1 - t, t);
		}

		static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		static Quaternion Mix(Quaternion a, Quaternion b, float ka, float kb) {
			if (Dot(a, b) < 0) kb = -kb;
			var q = new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
			float n = MathF.Sqrt(Dot(q, q));
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		internal Quaternion inverse => new Quaternion(-x, -y, -z, w);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color Lerp(Color x, Color y, float t) {
			t = Mathf.Clamp(t, 0, 1);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
	}

	public static class Mathf {
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
		public static float InverseLerp(float a, float b, float v) => a == b ? 0 : Clamp((v - a) / (b - a), 0, 1);
		public static float SmoothStep(float from, float to, float t) {
			t = Clamp(t, 0, 1);
			t = t * t * (3 - 2 * t);
			return from + (to - from) * t;
		}
		public static float Round(float f) => MathF.Round(f);
	}
}
