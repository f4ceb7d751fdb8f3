/*
 * Holds an integer 2D point or offset with value equality, arithmetic operators, squared and true
 * distance, and a ready-made comparer for hashed collections. Equals, == and the nested comparer
 * all reduce to the same component check, and the struct and the comparer share GetHashCode, so
 * lookups agree whichever path is used.
 */
using System.Collections.Generic;

namespace CyvoVia.Core.Math
{
    /// <summary>
    /// A two dimensional integer vector.
    /// </summary>
    public struct Vector2i
    {
        public static readonly Vector2i Zero = new Vector2i(0, 0);
        /// <summary>
        /// Up points toward positive y.
        /// </summary>
        public static readonly Vector2i Up = new Vector2i(0, 1);
        public static readonly Vector2i Down = new Vector2i(0, -1);
        public static readonly Vector2i Left = new Vector2i(-1, 0);
        public static readonly Vector2i Right = new Vector2i(1, 0);

        /// <summary>
        /// Hash sets and dictionaries keyed by Vector2i can pass this comparer; it compares with ==
        /// and hashes with GetHashCode.
        /// </summary>
        public static readonly IEqualityComparer<Vector2i> Comparer = new EqualityComparer();

        public int x;
        public int y;

        public Vector2i(int pX, int pY)
        {
            x = pX;
            y = pY;
        }

        /// <summary>
        /// The squared distance between two vectors.
        /// </summary>
        public static int Sqr(Vector2i pA, Vector2i pB)
        {
            var vX = pA.x - pB.x;
            var vY = pA.y - pB.y;
            // Example: (1, 2) and (4, 6) differ by (-3, -4), giving 9 + 16 = 25.
            return vX * vX + vY * vY;
        }

        public static float Distance(Vector2i pA, Vector2i pB)
        {
            // Takes the root of Sqr, so the example above gives 5.
            return (float)System.Math.Sqrt(Sqr(pA, pB));
        }

        public static Vector2i operator -(Vector2i pA)
        {
            return new Vector2i(-pA.x, -pA.y);
        }

        public static Vector2i operator +(Vector2i pA, Vector2i pB)
        {
            return new Vector2i(pA.x + pB.x, pA.y + pB.y);
        }

        public static Vector2i operator -(Vector2i pA, Vector2i pB)
        {
            return new Vector2i(pA.x - pB.x, pA.y - pB.y);
        }

        public static Vector2i operator /(Vector2i pA, int pB)
        {
            // Integer division truncates each component toward zero: (-3, 5) / 2 gives (-1, 2); a
            // divisor of 0 throws DivideByZeroException.
            return new Vector2i(pA.x / pB, pA.y / pB);
        }

        public static bool operator ==(Vector2i pA, Vector2i pB)
        {
            return pA.x == pB.x && pA.y == pB.y;
        }

        public static bool operator !=(Vector2i pA, Vector2i pB)
        {
            return !(pA == pB);
        }

        public override bool Equals(object pObject)
        {
            // Only a boxed Vector2i can be equal; any other type or null gives false.
            return pObject is Vector2i && this == (Vector2i)pObject;
        }

        public override int GetHashCode()
        {
            // Example: (1, 2) hashes to 397 ^ 2 = 399.
            return x * 397 ^ y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }

        private sealed class EqualityComparer : IEqualityComparer<Vector2i>
        {
            public bool Equals(Vector2i pA, Vector2i pB)
            {
                return pA == pB;
            }

            public int GetHashCode(Vector2i pVector)
            {
                return pVector.GetHashCode();
            }
        }
    }
}
