// Stand-in for the Unity engine, not Unity itself: vectors, rotations and random numbers, with the
// math handed on to System.Numerics and System.Random (see README).
using System;
using N = System.Numerics;

namespace UnityEngine
{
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

        N.Vector3 numerics => new N.Vector3(x, y, z);
        static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public static Vector3 zero => new Vector3(0, 0, 0);
        public float sqrMagnitude => numerics.LengthSquared();
        public float magnitude => numerics.Length();
        public Vector3 normalized => magnitude > 1e-5f ? From(N.Vector3.Normalize(numerics)) : zero;

        public void Normalize() => this = normalized;

        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.numerics + b.numerics);
        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.numerics - b.numerics);
        public static Vector3 operator *(Vector3 a, float d) => From(a.numerics * d);
        public static Vector3 operator /(Vector3 a, float d) => From(a.numerics / d);
    }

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

        const float Deg2Rad = MathF.PI / 180f;
        N.Quaternion numerics => new N.Quaternion(x, y, z, w);
        static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Rotates about z, then x, then y, as Unity does.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            From(N.Quaternion.CreateFromYawPitchRoll(y * Deg2Rad, x * Deg2Rad, z * Deg2Rad));

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                float pitch = MathF.Asin(Math.Clamp(2f * (w * x - y * z), -1f, 1f));
                float yaw = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                float roll = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }

        static float Degrees(float radians) => ((radians / Deg2Rad) % 360f + 360f) % 360f;

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            From(N.Quaternion.Slerp(a.numerics, b.numerics, Mathf.Clamp01(t)));

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) =>
            From(N.Quaternion.Lerp(a.numerics, b.numerics, Mathf.Clamp01(t)));

        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.numerics * b.numerics);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        /// <summary>Halves round to the even number, as in Unity.</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// The same seed gives a different sequence here than in Unity, because this stub draws
        /// from System.Random and not from Unity's own generator.
        /// </summary>
        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;

        /// <summary>
        /// Unity's float Range can return max, but NextDouble stays below 1, so this stub gives max
        /// only through float rounding.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}
