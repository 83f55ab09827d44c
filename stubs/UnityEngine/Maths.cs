// Stand-in for the Unity engine, written for this project: vectors, rotations, colours and the
// maths helpers that the scripts in src/ call, with real results.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public float sqrMagnitude => x * x + y * y + z * z;

        public float magnitude => MathF.Sqrt(sqrMagnitude);

        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 axis = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 twice = Vector3.Cross(axis, point) * 2f;
            return point + twice * rotation.w + Vector3.Cross(axis, twice);
        }

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * Mathf.Deg2Rad / 2f;
            Vector3 part = axis.normalized * MathF.Sin(half);
            return new Quaternion(part.x, part.y, part.z, MathF.Cos(half));
        }

        // The rotation whose forward is the given direction and whose up leans toward upwards.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 look = forward.normalized;
            if (look.sqrMagnitude == 0f) { return identity; }

            Vector3 side = Vector3.Cross(upwards, look);
            if (side.sqrMagnitude < 1e-10f)
            {
                // As Unity's: with upwards zero or along forward, the shortest turn from +z onto forward.
                if (look.z < -0.99999f) { return new Quaternion(0f, 1f, 0f, 0f); }
                return AngleAxis(MathF.Acos(Mathf.Clamp(look.z, -1f, 1f)) * Mathf.Rad2Deg, Vector3.Cross(Vector3.forward, look));
            }
            side = side.normalized;
            Vector3 top = Vector3.Cross(look, side);

            float trace = side.x + top.y + look.z;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                return new Quaternion((top.z - look.y) / s, (look.x - side.z) / s, (side.y - top.x) / s, s / 4f);
            }
            if (side.x > top.y && side.x > look.z)
            {
                float s = MathF.Sqrt(1f + side.x - top.y - look.z) * 2f;
                return new Quaternion(s / 4f, (top.x + side.y) / s, (look.x + side.z) / s, (top.z - look.y) / s);
            }
            if (top.y > look.z)
            {
                float s = MathF.Sqrt(1f + top.y - side.x - look.z) * 2f;
                return new Quaternion((top.x + side.y) / s, s / 4f, (look.y + top.z) / s, (look.x - side.z) / s);
            }
            float t = MathF.Sqrt(1f + look.z - side.x - top.y) * 2f;
            return new Quaternion((look.x + side.z) / t, (look.y + top.z) / t, t / 4f, (side.y - top.x) / t);
        }

        public void SetLookRotation(Vector3 view, Vector3 up) => this = LookRotation(view, up);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Abs(float f) => MathF.Abs(f);
        public static float Min(float a, float b) => MathF.Min(a, b);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Clamp(float value, float min, float max) => MathF.Max(min, MathF.Min(max, value));
        public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Draws from [0, 1), so 1 never comes, whereas Unity's value can be 1.
        /// </summary>
        public static float value => (float)generator.NextDouble();

        // As Unity's: the int form excludes max.
        public static int Range(int min, int max) => generator.Next(min, max);

        /// <summary>
        /// Never reaches max, since value stays below 1; Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * value;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color grey => new Color(0.5f, 0.5f, 0.5f);

        public float this[int index]
        {
            get => index switch { 0 => r, 1 => g, 2 => b, 3 => a, _ => throw new IndexOutOfRangeException() };
            set
            {
                switch (index)
                {
                    case 0: r = value; break;
                    case 1: g = value; break;
                    case 2: b = value; break;
                    case 3: a = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }
}
