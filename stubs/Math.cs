// Stand-in for the Unity engine's maths types (UnityEngine): Vector2, Vector3, Quaternion, Mathf, Color, Rect. Own code from Unity's documented behaviour.
using System;
using System.Globalization;

namespace UnityEngine;

public static class Mathf
{
	public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity;
	public const float Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
	public static readonly float Epsilon = float.Epsilon;
	internal static string Fmt(string f, params object[] a) => string.Format(CultureInfo.InvariantCulture, f, a);
	public static float Abs(float f) => Math.Abs(f);
	public static int Abs(int v) => Math.Abs(v);
	public static float Min(float a, float b) => a < b ? a : b;
	public static int Min(int a, int b) => a < b ? a : b;
	public static float Max(float a, float b) => a > b ? a : b;
	public static int Max(int a, int b) => a > b ? a : b;
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0f, 1f);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
	public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
	public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
	// Shortest signed difference, -180..180.
	public static float DeltaAngle(float current, float target) { float d = Repeat(target - current, 360f); return d > 180f ? d - 360f : d; }
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Tan(float f) => (float)Math.Tan(f);
	public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	public static float Sign(float f) => f >= 0f ? 1f : -1f;
	public static bool Approximately(float a, float b) => Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8f);
	public static float Round(float f) => (float)Math.Round(f); // halves to even
	public static float Floor(float f) => (float)Math.Floor(f);
	public static float Ceil(float f) => (float)Math.Ceiling(f);
	public static int RoundToInt(float f) => (int)Math.Round(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static int CeilToInt(float f) => (int)Math.Ceiling(f);
	public static float MoveTowards(float current, float target, float maxDelta) =>
		Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
	// Critically damped spring: omega = 2/smoothTime, exp(-omega*dt) by a cubic approximation.
	internal static float Spring(float smoothTime, float dt, out float omega)
		{ omega = 2f / Max(0.0001f, smoothTime); float x = omega * dt; return 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x); }
	/// <summary>
	/// Unlike Unity's Mathf.SmoothDamp, this stub takes no maxSpeed or deltaTime arguments, so the
	/// speed is never capped and each step always uses Time.deltaTime, the value Unity uses by
	/// default.
	/// </summary>
	public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
	{
		float dt = Time.deltaTime, exp = Spring(smoothTime, dt, out float omega), change = current - target;
		float temp = (currentVelocity + omega * change) * dt;
		currentVelocity = (currentVelocity - omega * temp) * exp;
		float output = target + (change + temp) * exp;
		if ((target > current) == (output > target)) { output = target; currentVelocity = 0f; } // never pass the target
		return output;
	}
}

public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static readonly Vector2 zero = new(0, 0), one = new(1, 1), up = new(0, 1), right = new(1, 0);
	public float sqrMagnitude => x * x + y * y;
	public float magnitude => (float)Math.Sqrt(sqrMagnitude);
	public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
	public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
	public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
	public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
	public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
	public static Vector2 operator *(float d, Vector2 a) => a * d;
	public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public override bool Equals(object o) => o is Vector2 v && (x, y).Equals((v.x, v.y));
	public override int GetHashCode() => HashCode.Combine(x, y);
	public override string ToString() => Mathf.Fmt("({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) : this(x, y, 0f) { }
	public static readonly Vector3 zero = new(0, 0, 0), one = new(1, 1, 1), up = new(0, 1, 0), down = new(0, -1, 0),
		left = new(-1, 0, 0), right = new(1, 0, 0), forward = new(0, 0, 1), back = new(0, 0, -1);
	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => (float)Math.Sqrt(sqrMagnitude);
	public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
	public void Normalize() { this = normalized; }
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
		{ Vector3 d = target - current; float m = d.magnitude; return m <= maxDelta || m == 0f ? target : current + d / m * maxDelta; }
	public static Vector3 Project(Vector3 v, Vector3 onNormal)
		{ float s = Dot(onNormal, onNormal); return s < Mathf.Epsilon ? zero : onNormal * (Dot(v, onNormal) / s); }
	public static float Angle(Vector3 from, Vector3 to)
		{ float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude); return d < 1e-15f ? 0f : (float)Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg; }
	public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 Min(Vector3 a, Vector3 b) => new(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
	public static Vector3 Max(Vector3 a, Vector3 b) => new(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
	public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
	/// <summary>
	/// Unlike Unity's Vector3.SmoothDamp, this stub takes no maxSpeed or deltaTime arguments, so
	/// the speed is never capped and each step always uses Time.deltaTime, the value Unity uses by
	/// default.
	/// </summary>
	public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
	{
		float dt = Time.deltaTime, exp = Mathf.Spring(smoothTime, dt, out float omega);
		Vector3 change = current - target, temp = (currentVelocity + omega * change) * dt;
		currentVelocity = (currentVelocity - omega * temp) * exp;
		Vector3 output = target + (change + temp) * exp;
		if (Dot(target - current, output - target) > 0f) { output = target; currentVelocity = zero; }
		return output;
	}
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
	public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
	public override bool Equals(object o) => o is Vector3 v && (x, y, z).Equals((v.x, v.y, v.z));
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public override string ToString() => Mathf.Fmt("({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static readonly Quaternion identity = new(0, 0, 0, 1);
	static Quaternion Axis(double deg, Vector3 n) { double h = deg * Math.PI / 360; float s = (float)Math.Sin(h); return new(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h)); }
	// Degrees; applied Z first, then X, then Y.
	public static Quaternion Euler(float x, float y, float z) => Axis(y, Vector3.up) * Axis(x, Vector3.right) * Axis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public static Quaternion AngleAxis(float angle, Vector3 axis) { Vector3 n = axis.normalized; return n == Vector3.zero ? identity : Axis(angle, n); }
	public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n > 0f ? new(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q; }
	public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Quaternion Normalize(Quaternion q) { float m = (float)Math.Sqrt(Dot(q, q)); return m < Mathf.Epsilon ? identity : Mix(q, q, 1f / m, 0f); }
	public void Normalize() { this = Normalize(this); }
	public static float Angle(Quaternion a, Quaternion b) { float d = Math.Min(Math.Abs(Dot(a, b)), 1f); return d > 0.999999f ? 0f : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg; }
	static Quaternion Mix(Quaternion a, Quaternion b, float p, float q) => new(a.x * p + b.x * q, a.y * p + b.y * q, a.z * p + b.z * q, a.w * p + b.w * q);
	public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { t = Mathf.Clamp01(t); return Normalize(Mix(a, b, 1f - t, Dot(a, b) < 0f ? -t : t)); }
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
	{
		float d = Dot(a, b), sg = d < 0f ? -1f : 1f; // shortest path
		d = Math.Abs(d); t = Mathf.Clamp01(t);
		if (d > 0.9995f) return Lerp(a, b, t);
		double th = Math.Acos(d), s = Math.Sin(th);
		return Normalize(Mix(a, b, (float)(Math.Sin((1 - t) * th) / s), sg * (float)(Math.Sin(t * th) / s)));
	}
	public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
	public static Quaternion LookRotation(Vector3 forward, Vector3 up)
	{
		Vector3 f = forward.normalized, r = Vector3.Cross(up, f);
		// A zero forward vector gives identity here with nothing logged, whereas Unity also logs a
		// "Look rotation viewing vector is zero" message.
		if (f == Vector3.zero) return identity;
		// Yaw and pitch aim Z along f, then roll about Z turns Y towards up.
		Quaternion q = Euler(Mathf.Atan2(-f.y, new Vector2(f.x, f.z).magnitude) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0f);
		if (r.sqrMagnitude < 1e-12f) r = q * Vector3.right;
		Vector3 u = Vector3.Cross(f, r);
		return q * Axis(Math.Atan2(-Vector3.Dot(u, q * Vector3.right), Vector3.Dot(u, q * Vector3.up)) * 180 / Math.PI, Vector3.forward);
	}
	static float Deg(double rad) { double d = rad * 180 / Math.PI % 360; float f = (float)(d < 0 ? d + 360 : d); return f >= 360f ? 0f : f; }
	// 0..360 each, Euler(eulerAngles) is the same rotation; solved in double from the matrix.
	public Vector3 eulerAngles
	{
		get
		{
			double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
			if (n == 0) return Vector3.zero;
			double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
			double m00 = 1 - 2 * (qy * qy + qz * qz), m01 = 2 * (qx * qy - qw * qz), m02 = 2 * (qx * qz + qw * qy);
			double m10 = 2 * (qx * qy + qw * qz), m11 = 1 - 2 * (qx * qx + qz * qz), m12 = 2 * (qy * qz - qw * qx), m22 = 1 - 2 * (qx * qx + qy * qy);
			double c = Math.Sqrt(m10 * m10 + m11 * m11), ax = Math.Atan2(-m12, c), ay, az = 0;
			if (c > 1e-7) { ay = Math.Atan2(m02, m22); az = Math.Atan2(m10, m11); }
			else ay = m12 < 0 ? Math.Atan2(m01, m00) : Math.Atan2(-m01, m00); // gimbal lock: all yaw in y
			return new(Deg(ax), Deg(ay), Deg(az));
		}
		set { this = Euler(value); }
	}
	public static Quaternion operator *(Quaternion a, Quaternion b) => new(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v)
		{ Vector3 u = new(q.x, q.y, q.z), t = 2f * Vector3.Cross(u, v); return v + q.w * t + Vector3.Cross(u, t); }
	public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
	public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
	public override bool Equals(object o) => o is Quaternion q && (x, y, z, w).Equals((q.x, q.y, q.z, q.w));
	public override int GetHashCode() => HashCode.Combine(x, y, z, w);
	public override string ToString() => Mathf.Fmt("({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
}

public struct Color
{
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1f) { }
	public static readonly Color white = new(1, 1, 1), black = new(0, 0, 0), clear = new(0, 0, 0, 0),
		red = new(1, 0, 0), green = new(0, 1, 0), blue = new(0, 0, 1), gray = new(0.5f, 0.5f, 0.5f);
	public static bool operator ==(Color p, Color q) => new Vector3(p.r - q.r, p.g - q.g, p.b - q.b).sqrMagnitude + (p.a - q.a) * (p.a - q.a) < 9.99999944E-11f;
	public static bool operator !=(Color p, Color q) => !(p == q);
	public override bool Equals(object o) => o is Color c && (r, g, b, a).Equals((c.r, c.g, c.b, c.a));
	public override int GetHashCode() => HashCode.Combine(r, g, b, a);
	public override string ToString() => Mathf.Fmt("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Rect
{
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	// Setting a min edge keeps the max edge in place.
	public float xMin { get => x; set { width = xMax - value; x = value; } }
	public float yMin { get => y; set { height = yMax - value; y = value; } }
	public float xMax { get => x + width; set => width = value - x; }
	public float yMax { get => y + height; set => height = value - y; }
	public Vector2 center { get => new(x + width / 2, y + height / 2); set { x = value.x - width / 2; y = value.y - height / 2; } }
	public Vector2 size { get => new(width, height); set { width = value.x; height = value.y; } }
	public bool Contains(Vector2 p) => p.x >= x && p.x < xMax && p.y >= y && p.y < yMax;
}
