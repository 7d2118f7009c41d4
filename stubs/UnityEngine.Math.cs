// Stand-in for Unity (UnityEngine): the maths types, with Unity's formulas for the members the
// game uses (angles in degrees, Euler order Z, X, Y; Lerp clamps t to 0..1).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static float Atan2(float y, float x)
		{
			return (float)Math.Atan2(y, x);
		}

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}
	}

	/// <summary>
	/// Unity's Vector2 also has addition, subtraction, magnitude, normalized and many other
	/// members; this stub has only the two fields, the constructor, Distance and scaling by a float
	/// on the right.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		public static Vector2 operator *(Vector2 a, float d)
		{
			return new Vector2(a.x * d, a.y * d);
		}
	}

	/// <summary>
	/// Unity's Vector3 also has arithmetic operators, magnitude, normalized and more; this stub has
	/// only the fields, the two constructors, zero, a clamped Lerp and Set. Vector sums,
	/// differences and dot and cross products are in VecMath instead.
	/// </summary>
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			this.z = 0f;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = VecMath.clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public void Set(float newX, float newY, float newZ)
		{
			x = newX;
			y = newY;
			z = newZ;
		}
	}

	/// <summary>
	/// Unity's Quaternion has operator * for combining rotations and for turning a vector; this
	/// stub has no operators, and VecMath.mul and VecMath.rotate do that work.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Math.PI / 360.0;
			double hy = y * Math.PI / 360.0;
			double hz = z * Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return VecMath.mul(VecMath.mul(qy, qx), qz);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		// Linear blend along the shorter arc, normalised.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = VecMath.clamp01(t);
			float s = (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) < 0f ? -1f : 1f;
			Quaternion q = new Quaternion(
				a.x + (s * b.x - a.x) * t,
				a.y + (s * b.y - a.y) * t,
				a.z + (s * b.z - a.z) * t,
				a.w + (s * b.w - a.w) * t);
			return VecMath.normalize(q);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public static Color black
		{
			get { return new Color(0f, 0f, 0f, 1f); }
		}

		public static Color Lerp(Color a, Color b, float t)
		{
			t = VecMath.clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public struct Rect
	{
		private float rx;
		private float ry;
		private float rw;
		private float rh;

		public Rect(float x, float y, float width, float height)
		{
			rx = x;
			ry = y;
			rw = width;
			rh = height;
		}

		public float x
		{
			get { return rx; }
			set { rx = value; }
		}

		public float y
		{
			get { return ry; }
			set { ry = value; }
		}

		public float width
		{
			get { return rw; }
			set { rw = value; }
		}

		public float height
		{
			get { return rh; }
			set { rh = value; }
		}
	}

	// Only passed through (Camera.worldToCameraMatrix holds it).
	public struct Matrix4x4
	{
	}

	// The stand-in's own vector helpers (not Unity API).
	internal static class VecMath
	{
		internal static float clamp01(float t)
		{
			return t < 0f ? 0f : (t > 1f ? 1f : t);
		}

		internal static Vector3 sub(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		internal static Vector3 add(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		internal static float dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		internal static Vector3 cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		internal static Vector3 normalize(Vector3 v)
		{
			float len = (float)Math.Sqrt(dot(v, v));
			return len > 1e-5f ? new Vector3(v.x / len, v.y / len, v.z / len) : new Vector3(0f, 0f, 0f);
		}

		internal static Quaternion normalize(Quaternion q)
		{
			float len = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (len < 1e-6f) {
				return Quaternion.identity;
			}
			return new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len);
		}

		internal static Quaternion mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal static Quaternion inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		internal static Vector3 rotate(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2(u x (u x v)), u = (x, y, z)
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = cross(u, v);
			t = new Vector3(t.x * 2f, t.y * 2f, t.z * 2f);
			Vector3 c = cross(u, t);
			return new Vector3(v.x + q.w * t.x + c.x, v.y + q.w * t.y + c.y, v.z + q.w * t.z + c.z);
		}

		internal static Quaternion from_to(Vector3 from, Vector3 to)
		{
			Vector3 a = normalize(from);
			Vector3 b = normalize(to);
			float d = dot(a, b);
			if (d < -0.999999f) {
				Vector3 axis = cross(new Vector3(1f, 0f, 0f), a);
				if (dot(axis, axis) < 1e-6f) {
					axis = cross(new Vector3(0f, 1f, 0f), a);
				}
				axis = normalize(axis);
				return new Quaternion(axis.x, axis.y, axis.z, 0f);
			}
			Vector3 c = cross(a, b);
			return normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		// Rotation whose +z looks along forward and whose +y is as near to up as it can be.
		internal static Quaternion look_rotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = normalize(forward);
			if (dot(f, f) < 1e-6f) {
				return Quaternion.identity;
			}
			Vector3 r = normalize(cross(up, f));
			if (dot(r, r) < 1e-6f) {
				return from_to(new Vector3(0f, 0f, 1f), f);
			}
			Vector3 u = cross(f, r);
			float m00 = r.x, m01 = u.x, m02 = f.x;
			float m10 = r.y, m11 = u.y, m12 = f.y;
			float m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f) {
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			} else if (m00 > m11 && m00 > m22) {
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			} else if (m11 > m22) {
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			} else {
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return normalize(q);
		}
	}
}
