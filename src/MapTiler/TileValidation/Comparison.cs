/*
 * Evaluates one comparison between two numbers of the same type, picked by a ComparisonOperators
 * value, with one overload for float and one for int. The float overload treats equality as
 * closeness within a fixed absolute tolerance, while the int overload compares exactly. Both
 * return false for any operator value outside the enum.
 */
using System;

namespace MapTiler.TileValidation
{
    public static class Comparison
    {
        public enum ComparisonOperators
        {
            Equal,
            IsLess,
            IsLessOrEqual,
            IsGreater,
            IsGreaterOrEqual
        }

        /// <summary>
        /// This is an absolute margin, not a relative one. 1.00005 and 1.0 differ by 0.00005 and
        /// count as Equal, but 1.0002 and 1.0 do not.
        /// </summary>
        private const float EqualAreaTolerance = 0.0001f;

        public static bool Compare(float value, float toValue, ComparisonOperators type)
        {
            switch (type)
            {
                case ComparisonOperators.Equal:
                    return Math.Abs(value - toValue) < EqualAreaTolerance;
                case ComparisonOperators.IsLess:
                    return value < toValue;
                case ComparisonOperators.IsLessOrEqual:
                    return value <= toValue;
                case ComparisonOperators.IsGreater:
                    return value > toValue;
                case ComparisonOperators.IsGreaterOrEqual:
                    return value >= toValue;
                // Reached only when an integer outside the five named values is cast to the enum.
                default:
                    return false;
            }
        }
        
        public static bool Compare(int value, int toValue, ComparisonOperators type)
        {
            switch (type)
            {
                case ComparisonOperators.Equal:
                    return value == toValue;
                case ComparisonOperators.IsLess:
                    return value < toValue;
                case ComparisonOperators.IsLessOrEqual:
                    return value <= toValue;
                case ComparisonOperators.IsGreater:
                    return value > toValue;
                case ComparisonOperators.IsGreaterOrEqual:
                    return value >= toValue;
                default:
                    return false;
            }
        }
    }
}
