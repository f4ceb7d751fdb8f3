// Stand-in for UnityEngine's value types: Vector2, Vector3, Vector4, Quaternion, Color, Rect, Bounds, RectOffset and Mathf.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public Vector3 normalized
        {
            get
            {
                var lLength = (float)Math.Sqrt(x * x + y * y + z * z);
                return lLength > 1E-05f ? this / lLength : zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        /// <summary>
        /// Unlike Unity's Vector3.Lerp, this stub does not clamp t, so values outside 0..1
        /// extrapolate.
        /// </summary>
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    }

    [Serializable]
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    // Rotations; Euler angles in degrees, applied z, then x, then y, as in Unity.
    [Serializable]
    public struct Quaternion
    {
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        internal Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        internal static Quaternion Euler(float x, float y, float z)
        {
            return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);
        }

        static Quaternion Axis(float pDegrees, float pX, float pY, float pZ)
        {
            var lHalf = pDegrees * Mathf.Deg2Rad / 2f;
            var lSin = (float)Math.Sin(lHalf);
            return new Quaternion(pX * lSin, pY * lSin, pZ * lSin, (float)Math.Cos(lHalf));
        }

        internal Vector3 eulerAngles
        {
            get
            {
                var lSinX = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
                float lX = (float)Math.Asin(lSinX), lY, lZ;
                if (Math.Abs(lSinX) < 0.9999f)
                {
                    lY = Mathf.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                    lZ = Mathf.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                }
                else
                {
                    lY = Mathf.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
                    lZ = 0f;
                }
                return new Vector3(Degrees(lX), Degrees(lY), Degrees(lZ));
            }
        }

        static float Degrees(float pRadians)
        {
            var lDegrees = pRadians * Mathf.Rad2Deg % 360f;
            return lDegrees < 0f ? lDegrees + 360f : lDegrees;
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var lU = new Vector3(q.x, q.y, q.z);
            var lT = Cross(lU, v) * 2f;
            return v + lT * q.w + Cross(lU, lT);
        }

        static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    [Serializable]
    public struct Color
    {
        public float a;

        /// <summary>
        /// Only alpha is stored; r, g and b are ignored, unlike Unity, which keeps all four
        /// channels.
        /// </summary>
        public Color(float r, float g, float b, float a)
        {
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    }

    [Serializable]
    public struct Rect
    {
        float mX;
        float mY;
        float mWidth;
        float mHeight;

        public Rect(float x, float y, float width, float height)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
        }

        public float width { get { return mWidth; } }
        public float height { get { return mHeight; } }
        public Vector2 size { get { return new Vector2(mWidth, mHeight); } }
        public float xMin { get { return mX; } }
        public float yMin { get { return mY; } }
    }

    [Serializable]
    public struct Bounds
    {
        Vector3 mCenter;
        Vector3 mExtents;

        public Bounds(Vector3 center, Vector3 size)
        {
            mCenter = center;
            mExtents = size * 0.5f;
        }

        public Vector3 size { get { return mExtents * 2f; } }
        public Vector3 extents { get { return mExtents; } }

        public bool Intersects(Bounds bounds)
        {
            return Math.Abs(mCenter.x - bounds.mCenter.x) <= mExtents.x + bounds.mExtents.x &&
                   Math.Abs(mCenter.y - bounds.mCenter.y) <= mExtents.y + bounds.mExtents.y &&
                   Math.Abs(mCenter.z - bounds.mCenter.z) <= mExtents.z + bounds.mExtents.z;
        }
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; }
        public int right { get; }
        public int top { get; }
        public int bottom { get; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Rad2Deg = 180f / PI;
        internal const float Deg2Rad = PI / 180f;

        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }

        // The shortest difference between two angles, in degrees (-180..180].
        public static float DeltaAngle(float current, float target)
        {
            var lDelta = (target - current) % 360f;
            if (lDelta < 0f)
                lDelta += 360f;
            return lDelta > 180f ? lDelta - 360f : lDelta;
        }

        internal static float Clamp(float pValue, float pMin, float pMax) { return pValue < pMin ? pMin : pValue > pMax ? pMax : pValue; }
    }
}
