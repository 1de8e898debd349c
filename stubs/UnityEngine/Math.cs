// Stand-in for the Unity engine: not Unity's code, written from what src/ calls. Transforms and the value
// types they use; System.Numerics does the quaternion arithmetic.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component
    {
        /// <summary>
        /// Unity's Transform.parent is a property, and assigning it keeps the world rotation by
        /// changing the local one; here it is a plain field, so assigning it keeps localRotation
        /// and the world rotation changes.
        /// </summary>
        public Transform parent;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localPosition;

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public class RectTransform : Transform { }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 zero => new Vector3(0, 0, 0);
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

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        N.Quaternion Numeric => new N.Quaternion(x, y, z, w);

        static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.Numeric * b.Numeric);

        public static Quaternion Inverse(Quaternion q) => From(N.Quaternion.Inverse(q.Numeric));

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            From(N.Quaternion.CreateFromAxisAngle(new N.Vector3(axis.x, axis.y, axis.z), angle * MathF.PI / 180));

        /// <summary>
        /// Unity's order: z degrees about z, then x about x, then y about y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));

        /// <summary>
        /// The angles Euler takes back, each in 0..360; at a pitch of ±90 degrees the roll is 0.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                float sinPitch = Math.Clamp(2 * (w * x - y * z), -1, 1);
                if (MathF.Abs(sinPitch) > 0.99999f)
                    return Degrees(MathF.Asin(sinPitch), MathF.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z)), 0);
                return Degrees(MathF.Asin(sinPitch), MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)),
                    MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)));
            }
        }

        static Vector3 Degrees(float x, float y, float z)
        {
            float Wrap(float radians) => (radians * 180 / MathF.PI % 360 + 360) % 360;
            return new Vector3(Wrap(x), Wrap(y), Wrap(z));
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
