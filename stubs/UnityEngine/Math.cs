// Stand-in for UnityEngine's value types and maths (Unity is not available here).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y);

        // Tiny vectors become zero, as the callers expect.
        public void Normalize()
        {
            float m = magnitude;
            if (m > 1e-5f) { x /= m; y /= m; }
            else { x = 0f; y = 0f; }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        // Approximate: equal when the difference is shorter than 1e-5. Equals stays exact.
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public bool Equals(Vector2 other) => x.Equals(other.x) && y.Equals(other.y);
        public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
        public override string ToString() => "(" + Fmt.F(x) + ", " + Fmt.F(y) + ")";
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        public override string ToString() => "(" + Fmt.F(x) + ", " + Fmt.F(y) + ", " + Fmt.F(z) + ")";
    }

    public struct Vector4 : IEquatable<Vector4>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public bool Equals(Vector4 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object obj) => obj is Vector4 v && Equals(v);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        public override string ToString() => "(" + Fmt.F(x) + ", " + Fmt.F(y) + ", " + Fmt.F(z) + ", " + Fmt.F(w) + ")";
    }

    // Opaque to callers: the project only reads and re-assigns Transform.rotation. The stand-in
    // uses it internally for the transform hierarchy.
    public struct Quaternion
    {
        internal float x, y, z, w;

        internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        internal static readonly Quaternion identity_ = new Quaternion(0f, 0f, 0f, 1f);

        // default(Quaternion) is all zero; treat it as no rotation.
        internal Quaternion Valid => x == 0f && y == 0f && z == 0f && w == 0f ? identity_ : this;

        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            a = a.Valid; b = b.Valid;
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            q = q.Valid;
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        // Rotation by angle degrees about axis.
        internal static Quaternion AxisAngle(Vector3 axis, float angle)
        {
            float m = axis.magnitude;
            if (m == 0f) return identity_;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)System.Math.Sin(half) / m;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)System.Math.Cos(half));
        }

        // Unity's order: about z, then x, then y.
        internal static Quaternion Euler(Vector3 e) =>
            Mul(AxisAngle(new Vector3(0f, 1f, 0f), e.y), Mul(AxisAngle(new Vector3(1f, 0f, 0f), e.x), AxisAngle(new Vector3(0f, 0f, 1f), e.z)));

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            q = q.Valid;
            // v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
            float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
            float dx = q.y * cz - q.z * cy, dy = q.z * cx - q.x * cz, dz = q.x * cy - q.y * cx;
            return new Vector3(v.x + 2f * (q.w * cx + dx), v.y + 2f * (q.w * cy + dy), v.z + 2f * (q.w * cz + dz));
        }
    }

    /// <summary>
    /// This struct has no ToString override, so printing a colour gives its type name, while
    /// Unity's Color prints its four channels as RGBA(...).
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        // Each channel clamped to [0,1] and rounded to the nearest byte.
        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));

        /// <summary>
        /// Ties round away from zero here, while Unity's conversion goes through Mathf.Round, which
        /// sends them to the even value, so a channel landing exactly on 126.5 gives 127 here and
        /// 126 there.
        /// </summary>
        static byte ToByte(float f) => (byte)System.Math.Round(Mathf.Clamp01(f) * 255f, MidpointRounding.AwayFromZero);
    }

    public struct Rect
    {
        float x_, y_, width_, height_;

        public Rect(float x, float y, float width, float height) { x_ = x; y_ = y; width_ = width; height_ = height; }

        public float xMin => x_;
        public float yMin => y_;
        public float xMax => x_ + width_;
        public float yMax => y_ + height_;
    }

    public struct Bounds
    {
        Vector3 center_;
        Vector3 extents_;

        internal Bounds(Vector3 center, Vector3 size) { center_ = center; extents_ = size * 0.5f; }

        internal static Bounds FromMinMax(Vector3 min, Vector3 max) => new Bounds((min + max) * 0.5f, max - min);

        public Vector3 center => center_;
        public Vector3 extents => extents_;
        public Vector3 size => extents_ * 2f;

        // Grows to the smallest box holding both.
        public void Encapsulate(Bounds other)
        {
            Vector3 min = new Vector3(
                System.Math.Min(center_.x - extents_.x, other.center_.x - other.extents_.x),
                System.Math.Min(center_.y - extents_.y, other.center_.y - other.extents_.y),
                System.Math.Min(center_.z - extents_.z, other.center_.z - other.extents_.z));
            Vector3 max = new Vector3(
                System.Math.Max(center_.x + extents_.x, other.center_.x + other.extents_.x),
                System.Math.Max(center_.y + extents_.y, other.center_.y + other.extents_.y),
                System.Math.Max(center_.z + extents_.z, other.center_.z + other.extents_.z));
            center_ = (min + max) * 0.5f;
            extents_ = (max - min) * 0.5f;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = float.Epsilon;

        public static float Abs(float f) => System.Math.Abs(f);
        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float Cos(float f) => (float)System.Math.Cos(f);
        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);
        public static float Floor(float f) => (float)System.Math.Floor(f);
        public static float Ceil(float f) => (float)System.Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)System.Math.Floor(f);
        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
        // Ties go to the even integer.
        public static float Round(float f) => (float)System.Math.Round(f, MidpointRounding.ToEven);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run gives the same numbers, while Unity seeds its generator
        /// differently on each run and, for the same seed, gives other numbers than System.Random
        /// does.
        /// </summary>
        static System.Random rng_ = new System.Random(0);

        // Seeds the generator (deterministic runs).
        public static void InitState(int seed) { rng_ = new System.Random(seed); }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            double t = rng_.Next(0, 0x1000001) / (double)0x1000000;
            return (float)(min + (max - min) * t);
        }

        // max exclusive (returns min when max <= min).
        public static int Range(int min, int max) => max <= min ? min : rng_.Next(min, max);
    }

    public struct LayerMask
    {
        // Index of a named layer (names from Player.LayerNames), -1 for an unknown name or null.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            return Array.IndexOf(StandIn.Player.LayerNames, layerName);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes the message to standard output only, while Unity's Debug.Log goes to its console
        /// and log file with a stack trace.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// Vector text shows as many digits as the float needs, in the current culture, while Unity's
    /// vector ToString rounds to a fixed number of decimals.
    /// </summary>
    static class Fmt
    {
        // Shortest form that parses back to the same float.
        internal static string F(float f) => f.ToString("R", CultureInfo.CurrentCulture);
    }
}

namespace UnityEngine.Assertions
{
    // Imported by three files, nothing in it is used.
    public static class Assert
    {
    }
}
