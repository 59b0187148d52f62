/*
 * Wraps a float that stays between 0 and 1. The constructor throws outside that range, while the
 * explicit conversion from float and the arithmetic operators that take a float clamp the result
 * into range first. The implicit conversion to float lets a Float01 join ordinary float arithmetic
 * and comparisons. The equality, ordering, hashing and IComparable members all work on the wrapped
 * float.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace Gameplay.GameResources
{
    /// <summary>
    /// Value Object that wrapped float in range 0 to 1
    /// </summary>
    [Serializable, DebuggerDisplay("{_value}")]
    public struct Float01 : IComparable, IComparable<Float01>, IEquatable<Float01>
    {
        /// <summary>
        /// The default struct value leaves this at 0, which is inside the allowed range, so new
        /// Float01() and default(Float01) are both valid.
        /// </summary>
        private float _value;

        /// <summary>Represents the largest possible value of a Float01.</summary>
        public const float MaxValue = 1f;
        /// <summary>Represents the smallest possible value of a Float01.</summary>
        public const float MinValue = 0f;

        #region Casting
        /// <summary>
        /// A boxed value of any other type, a plain float included, compares unequal even when the
        /// numbers match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Float01)
            {
                var other = (Float01)obj;
                return Equals(other);
            }
            return false;
        }
        
        /// <summary>
        /// Initializes a new instance of the Float01 structure to the specified value.
        /// </summary>
        /// <param name="value">The new Float01 value.</param>
        public Float01(float value)
        {
            // Both bounds are inclusive, so 0 and 1 are accepted and anything outside throws.
            if (value < MinValue)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "Value cannot be less then MinValue");
            }
            if (value > MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "Value cannot be more then MaxValue");
            }

            this._value = value;
        }

        public static explicit operator double (Float01 float01)
        {
            return float01._value;
        }

        public static explicit operator Float01 (float f)
        {
            // Clamps instead of throwing, so (Float01)1.5f gives 1 and (Float01)-0.2f gives 0.
            return new Float01(Mathf.Clamp01(f));
        }

        public static implicit operator float (Float01 float01)
        {
            return float01._value;
        }
        #endregion // Casting

        #region Operators

        #region Float01 and Float01
        
        public static Float01 operator + (Float01 a)
        {
            return a;
        }

        #endregion // Float01 and Float01
        
        #region Float01 and Float
        
        public static Float01 operator - (Float01 a)
        {
            return new Float01(-a._value);
        }

        public static Float01 operator + (Float01 a, float b)
        {
            // The sum is clamped before construction, so 0.8 + 0.5 gives 1 instead of throwing;
            // the subtract, multiply and divide overloads below clamp the same way.
            return new Float01(Mathf.Clamp01(a._value + b));
        }

        public static Float01 operator - (Float01 a, float b)
        {
            return new Float01(Mathf.Clamp01(a._value - b));
        }

        public static Float01 operator * (Float01 a, float b)
        {
            return new Float01(Mathf.Clamp01(a._value * b));
        }

        public static Float01 operator / (Float01 a, float b)
        {
            // MinValue is 0, so this guards division by zero; a negative divisor passes, and its
            // negative quotient clamps to 0.
            if (b == MinValue)
            {
                throw new DivideByZeroException();
            }
            return new Float01(Mathf.Clamp01(a._value / b));
        }
        #endregion // Float01 and Float
        
        #region Float and Float01

        public static bool operator == (Float01 left, float right)
        {
            // Both sides are widened to double before the comparison; a float widens exactly, so
            // the result matches a float comparison.
            return (double)left == right;
        }

        public static bool operator != (Float01 left, float right)
        {
            return !(left == right);
        }

        public static bool operator == (float left, Float01 right)
        {
            return left == (double)right;
        }

        public static bool operator != (float left, Float01 right)
        {
            return !(left == right);
        }

        public static bool operator < (Float01 left, Float01 right)
        {
            // The right operand reaches double through the implicit float conversion; the other
            // ordering operators work the same way.
            return (double)left < right;
        }

        public static bool operator > (Float01 left, Float01 right)
        {
            return (double)left > right;
        }

        public static bool operator <= (Float01 left, Float01 right)
        {
            return (double)left <= right;
        }

        public static bool operator >= (Float01 left, Float01 right)
        {
            return (double)left >= right;
        }

        #endregion // Float and Float01

        #endregion // Operators

        #region Interfaces Implementations

        #region IComparable Interface Implementation

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            // A boxed value that is not a Float01 is compared as the default value 0.
            Float01 other = obj is Float01 ? (Float01)obj : new Float01();
            return this.CompareTo(other);
        }

        public int CompareTo(Float01 other)
        {
            // Uses the implicit float conversion of other; equal values give 0, otherwise the sign
            // follows the wrapped floats.
            if (this._value == other) return 0;
            return (this._value > other) ? 1 : -1;
        }

        #endregion // IComparable Interface Implementation

        #region GetHashCode

        public override int GetHashCode()
        {
            // Hashes the wrapped float, so values that compare equal through Equals share a hash.
            return _value.GetHashCode();
        }

        #endregion // GetHashCode

        #region IEquatable Interface Implementation
        
        public bool Equals(Float01 other)
        {
            // Goes through the Float01-and-float == overload, which compares the two wrapped
            // values.
            return other == _value;
        }

        #endregion // IEquatable Interface Implementation

        #endregion // Interfaces Implementations
    }
}
