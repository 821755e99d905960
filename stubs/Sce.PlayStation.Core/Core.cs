// Stand-in for the handheld SDK's Sce.PlayStation.Core: the math types compute for real, in the
// column-vector convention (field Mcr is column c, row r; translation in M41..M43).
using System;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public static readonly Vector2 Zero = new Vector2(0.0f, 0.0f);
		public static readonly Vector2 One = new Vector2(1.0f, 1.0f);

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float LengthSquared()
		{
			return X * X + Y * Y;
		}

		public static float DistanceSquared(Vector2 a, Vector2 b)
		{
			return (a - b).LengthSquared();
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			return new Vector2(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2 operator *(Vector2 v, float s)
		{
			return new Vector2(v.X * s, v.Y * s);
		}

		public static Vector2 operator *(float s, Vector2 v)
		{
			return new Vector2(v.X * s, v.Y * s);
		}
	}

	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vector3 Zero = new Vector3(0.0f, 0.0f, 0.0f);
		public static readonly Vector3 One = new Vector3(1.0f, 1.0f, 1.0f);

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float LengthSquared()
		{
			return X * X + Y * Y + Z * Z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		// A zero vector (from a degenerate triangle) comes back unchanged instead of NaN.
		public static Vector3 Normalize(Vector3 v)
		{
			float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
			if (len == 0.0f)
				return v;
			return new Vector3(v.X / len, v.Y / len, v.Z / len);
		}

		public Vector3 Normalize()
		{
			return Normalize(this);
		}

		public void Normalize(out Vector3 result)
		{
			result = Normalize(this);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 v, float s)
		{
			return new Vector3(v.X * s, v.Y * s, v.Z * s);
		}
	}

	public struct Vector4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vector4(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public Vector4(Vector3 xyz, float w)
		{
			X = xyz.X;
			Y = xyz.Y;
			Z = xyz.Z;
			W = w;
		}

		public float R { get { return X; } set { X = value; } }
		public float G { get { return Y; } set { Y = value; } }
		public float B { get { return Z; } set { Z = value; } }
		public float A { get { return W; } set { W = value; } }

		public static Vector4 operator *(Vector4 v, float s)
		{
			return new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s);
		}
	}

	public struct Quaternion
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		// Takes the shortest arc; nearly parallel inputs (q with itself included) are lerped, so
		// there is no 0/0.
		public void Slerp(ref Quaternion to, float t, out Quaternion result)
		{
			float cos = X * to.X + Y * to.Y + Z * to.Z + W * to.W;
			float sign = 1.0f;
			if (cos < 0.0f)
			{
				cos = -cos;
				sign = -1.0f;
			}

			float k0, k1;
			if (cos > 0.9995f)
			{
				k0 = 1.0f - t;
				k1 = t;
			}
			else
			{
				float angle = (float)Math.Acos(cos);
				float sin = (float)Math.Sin(angle);
				k0 = (float)Math.Sin((1.0f - t) * angle) / sin;
				k1 = (float)Math.Sin(t * angle) / sin;
			}
			k1 *= sign;

			Quaternion r;
			r.X = k0 * X + k1 * to.X;
			r.Y = k0 * Y + k1 * to.Y;
			r.Z = k0 * Z + k1 * to.Z;
			r.W = k0 * W + k1 * to.W;
			result = r;
		}

		public void ToMatrix4(out Matrix4 result)
		{
			result = Matrix4.Identity;
			result.M11 = 1.0f - 2.0f * (Y * Y + Z * Z);
			result.M12 = 2.0f * (X * Y + W * Z);
			result.M13 = 2.0f * (X * Z - W * Y);
			result.M21 = 2.0f * (X * Y - W * Z);
			result.M22 = 1.0f - 2.0f * (X * X + Z * Z);
			result.M23 = 2.0f * (Y * Z + W * X);
			result.M31 = 2.0f * (X * Z + W * Y);
			result.M32 = 2.0f * (Y * Z - W * X);
			result.M33 = 1.0f - 2.0f * (X * X + Y * Y);
		}
	}

	public struct Matrix4
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static readonly Matrix4 Identity = new Matrix4 { M11 = 1.0f, M22 = 1.0f, M33 = 1.0f, M44 = 1.0f };

		public static void Ortho(float left, float right, float bottom, float top, float near, float far, out Matrix4 result)
		{
			result = new Matrix4();
			result.M11 = 2.0f / (right - left);
			result.M22 = 2.0f / (top - bottom);
			result.M33 = -2.0f / (far - near);
			result.M41 = -(right + left) / (right - left);
			result.M42 = -(top + bottom) / (top - bottom);
			result.M43 = -(far + near) / (far - near);
			result.M44 = 1.0f;
		}

		public static void Perspective(float fovy, float aspect, float near, float far, out Matrix4 result)
		{
			float k = 1.0f / (float)Math.Tan(fovy * 0.5f);
			result = new Matrix4();
			result.M11 = k / aspect;
			result.M22 = k;
			result.M33 = (far + near) / (near - far);
			result.M34 = -1.0f;
			result.M43 = 2.0f * far * near / (near - far);
		}

		// T·R·S: the rotation's columns scaled by scale.X, .Y, .Z, then the translation.
		public static void Transformation(ref Vector3 translation, ref Quaternion rotation, ref Vector3 scale, out Matrix4 result)
		{
			rotation.ToMatrix4(out result);
			result.M11 *= scale.X;
			result.M12 *= scale.X;
			result.M13 *= scale.X;
			result.M21 *= scale.Y;
			result.M22 *= scale.Y;
			result.M23 *= scale.Y;
			result.M31 *= scale.Z;
			result.M32 *= scale.Z;
			result.M33 *= scale.Z;
			result.M41 = translation.X;
			result.M42 = translation.Y;
			result.M43 = translation.Z;
		}

		// result = this × right.
		public void Multiply(ref Matrix4 right, out Matrix4 result)
		{
			Matrix4 r;
			r.M11 = M11 * right.M11 + M21 * right.M12 + M31 * right.M13 + M41 * right.M14;
			r.M12 = M12 * right.M11 + M22 * right.M12 + M32 * right.M13 + M42 * right.M14;
			r.M13 = M13 * right.M11 + M23 * right.M12 + M33 * right.M13 + M43 * right.M14;
			r.M14 = M14 * right.M11 + M24 * right.M12 + M34 * right.M13 + M44 * right.M14;
			r.M21 = M11 * right.M21 + M21 * right.M22 + M31 * right.M23 + M41 * right.M24;
			r.M22 = M12 * right.M21 + M22 * right.M22 + M32 * right.M23 + M42 * right.M24;
			r.M23 = M13 * right.M21 + M23 * right.M22 + M33 * right.M23 + M43 * right.M24;
			r.M24 = M14 * right.M21 + M24 * right.M22 + M34 * right.M23 + M44 * right.M24;
			r.M31 = M11 * right.M31 + M21 * right.M32 + M31 * right.M33 + M41 * right.M34;
			r.M32 = M12 * right.M31 + M22 * right.M32 + M32 * right.M33 + M42 * right.M34;
			r.M33 = M13 * right.M31 + M23 * right.M32 + M33 * right.M33 + M43 * right.M34;
			r.M34 = M14 * right.M31 + M24 * right.M32 + M34 * right.M33 + M44 * right.M34;
			r.M41 = M11 * right.M41 + M21 * right.M42 + M31 * right.M43 + M41 * right.M44;
			r.M42 = M12 * right.M41 + M22 * right.M42 + M32 * right.M43 + M42 * right.M44;
			r.M43 = M13 * right.M41 + M23 * right.M42 + M33 * right.M43 + M43 * right.M44;
			r.M44 = M14 * right.M41 + M24 * right.M42 + M34 * right.M43 + M44 * right.M44;
			result = r;
		}

		public static Matrix4 operator *(Matrix4 a, Matrix4 b)
		{
			Matrix4 r;
			a.Multiply(ref b, out r);
			return r;
		}

		public float Determinant()
		{
			float s0 = M11 * M22 - M21 * M12;
			float s1 = M11 * M23 - M21 * M13;
			float s2 = M11 * M24 - M21 * M14;
			float s3 = M12 * M23 - M22 * M13;
			float s4 = M12 * M24 - M22 * M14;
			float s5 = M13 * M24 - M23 * M14;
			float c5 = M33 * M44 - M43 * M34;
			float c4 = M32 * M44 - M42 * M34;
			float c3 = M32 * M43 - M42 * M33;
			float c2 = M31 * M44 - M41 * M34;
			float c1 = M31 * M43 - M41 * M33;
			float c0 = M31 * M42 - M41 * M32;
			return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
		}

		// General 4x4 inverse by cofactors (2x2 sub-determinants of the top and bottom halves).
		public void Inverse(out Matrix4 result)
		{
			float s0 = M11 * M22 - M21 * M12;
			float s1 = M11 * M23 - M21 * M13;
			float s2 = M11 * M24 - M21 * M14;
			float s3 = M12 * M23 - M22 * M13;
			float s4 = M12 * M24 - M22 * M14;
			float s5 = M13 * M24 - M23 * M14;
			float c5 = M33 * M44 - M43 * M34;
			float c4 = M32 * M44 - M42 * M34;
			float c3 = M32 * M43 - M42 * M33;
			float c2 = M31 * M44 - M41 * M34;
			float c1 = M31 * M43 - M41 * M33;
			float c0 = M31 * M42 - M41 * M32;
			float inv = 1.0f / (s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);

			Matrix4 r;
			r.M11 = (M22 * c5 - M23 * c4 + M24 * c3) * inv;
			r.M12 = (-M12 * c5 + M13 * c4 - M14 * c3) * inv;
			r.M13 = (M42 * s5 - M43 * s4 + M44 * s3) * inv;
			r.M14 = (-M32 * s5 + M33 * s4 - M34 * s3) * inv;
			r.M21 = (-M21 * c5 + M23 * c2 - M24 * c1) * inv;
			r.M22 = (M11 * c5 - M13 * c2 + M14 * c1) * inv;
			r.M23 = (-M41 * s5 + M43 * s2 - M44 * s1) * inv;
			r.M24 = (M31 * s5 - M33 * s2 + M34 * s1) * inv;
			r.M31 = (M21 * c4 - M22 * c2 + M24 * c0) * inv;
			r.M32 = (-M11 * c4 + M12 * c2 - M14 * c0) * inv;
			r.M33 = (M41 * s4 - M42 * s2 + M44 * s0) * inv;
			r.M34 = (-M31 * s4 + M32 * s2 - M34 * s0) * inv;
			r.M41 = (-M21 * c3 + M22 * c1 - M23 * c0) * inv;
			r.M42 = (M11 * c3 - M12 * c1 + M13 * c0) * inv;
			r.M43 = (-M41 * s3 + M42 * s1 - M43 * s0) * inv;
			r.M44 = (M31 * s3 - M32 * s1 + M33 * s0) * inv;
			result = r;
		}

		public Matrix4 Inverse()
		{
			Matrix4 r;
			Inverse(out r);
			return r;
		}

		// M·v; the caller divides by W.
		public Vector4 Transform(Vector4 v)
		{
			return new Vector4(
				M11 * v.X + M21 * v.Y + M31 * v.Z + M41 * v.W,
				M12 * v.X + M22 * v.Y + M32 * v.Z + M42 * v.W,
				M13 * v.X + M23 * v.Y + M33 * v.Z + M43 * v.W,
				M14 * v.X + M24 * v.Y + M34 * v.Z + M44 * v.W);
		}

		// M·(p,1) without the divide by W.
		public Vector3 TransformPoint(Vector3 p)
		{
			return new Vector3(
				M11 * p.X + M21 * p.Y + M31 * p.Z + M41,
				M12 * p.X + M22 * p.Y + M32 * p.Z + M42,
				M13 * p.X + M23 * p.Y + M33 * p.Z + M43);
		}

		public Vector2 TransformPoint(Vector2 p)
		{
			return new Vector2(M11 * p.X + M21 * p.Y + M41, M12 * p.X + M22 * p.Y + M42);
		}

		public Vector2 TransformVector(Vector2 v)
		{
			return new Vector2(M11 * v.X + M21 * v.Y, M12 * v.X + M22 * v.Y);
		}
	}

	public struct Rectangle
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;

		public Rectangle(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	public static class FMath
	{
		public static float Abs(float x)
		{
			return Math.Abs(x);
		}

		public static float Ceiling(float x)
		{
			return (float)Math.Ceiling(x);
		}

		public static float Floor(float x)
		{
			return (float)Math.Floor(x);
		}

		public static float Clamp(float x, float min, float max)
		{
			return x < min ? min : (x > max ? max : x);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		// Wraps x into [min, max); an empty range gives min.
		public static float Repeat(float x, float min, float max)
		{
			float range = max - min;
			if (range == 0.0f)
				return min;
			float m = (x - min) % range;
			if (m < 0.0f)
				m += range;
			return min + m;
		}
	}
}
