// Stand-in for Unity's Vector3, Quaternion and Random, written for this project; System.Numerics does
// the quaternion arithmetic. Unity's conventions: left-handed, y up, Euler angles applied Z, X, then Y.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public void Normalize() => this = normalized;

        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = from.magnitude * to.magnitude;
            return d < 1e-15f ? 0 : MathF.Acos(Math.Clamp(N.Vector3.Dot(from.n, to.n) / d, -1, 1)) * 180 / MathF.PI;
        }

        internal N.Vector3 n => new N.Vector3(x, y, z);
        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        // Unityと同じく近似で比較する
        public static bool operator ==(Vector3 a, Vector3 b) => N.Vector3.DistanceSquared(a.n, b.n) < 9.99999944E-11f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => n.GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>
    /// Unity's Quaternion also has == and Dot. This stub defines neither, so comparing two
    /// Quaternion values with == does not compile here.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        N.Quaternion n => new N.Quaternion(x, y, z, w);
        static Quaternion From(N.Quaternion q) => new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };

        public static Quaternion identity => new Quaternion { w = 1 };

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.n), angle * MathF.PI / 180));

        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward vector quietly gives identity here, whereas Unity also logs a message
            // about the zero viewing vector.
            if (forward.magnitude < 1e-6f) return identity;
            var f = N.Vector3.Normalize(forward.n);
            var r = N.Vector3.Cross(upwards.n, f);
            r = r.LengthSquared() < 1e-12f ? N.Vector3.UnitX : N.Vector3.Normalize(r);
            var u = N.Vector3.Cross(f, r);
            return From(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
                r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => From(N.Quaternion.Slerp(a.n, b.n, Math.Clamp(t, 0, 1)));

        public static Quaternion Inverse(Quaternion q) => From(N.Quaternion.Inverse(q.n));

        // 0〜360度のオイラー角（Z, X, Y の順の回転）
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
                static float Deg(float rad) => ((rad * 180 / MathF.PI) % 360 + 360) % 360;
                return new Vector3(Deg(MathF.Asin(Math.Clamp(-f.y, -1, 1))), Deg(MathF.Atan2(f.x, f.z)), Deg(MathF.Atan2(r.y, u.y)));
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.n * b.n);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(N.Vector3.Transform(v.n, q.n));
    }

    public static class Random
    {
        /// <summary>
        /// The generator starts from the fixed seed 0, so every run gives the same numbers unless
        /// InitState is called. Unity instead picks a seed of its own at startup.
        /// </summary>
        static System.Random random = new System.Random(0);

        // 繰り返し同じ結果になるように種を決める
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
        /// <summary>
        /// NextDouble stays below 1, so apart from float rounding this never returns maxInclusive.
        /// Unity's float Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }
}
