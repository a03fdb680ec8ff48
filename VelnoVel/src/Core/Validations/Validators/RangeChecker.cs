/*
 * Checks a value against a lower and an upper bound. Ignore skips a bound and Inclusive accepts a
 * value equal to it. Any other bound type accepts only values strictly beyond the bound.
 */
using System;

namespace VelnoVel.Core.Validations.Validators
{
    /// <summary>
    /// Checks a value against a lower and an upper bound; a bound of type Ignore is not checked.
    /// </summary>
    public class RangeChecker<T> where T : IComparable<T>
    {
        public RangeChecker(T lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType)
        {
            LowerBound = lowerBound;
            LowerBoundType = lowerBoundType;
            UpperBound = upperBound;
            UpperBoundType = upperBoundType;
        }

        public T LowerBound { get; private set; }

        public RangeBoundaryType LowerBoundType { get; private set; }

        public T UpperBound { get; private set; }

        public RangeBoundaryType UpperBoundType { get; private set; }

        public bool IsInRange(T value)
        {
            // Both comparisons always run, even for a bound that is ignored.
            var lower = value.CompareTo(LowerBound);
            var upper = value.CompareTo(UpperBound);
            // Example: 1 Inclusive to 10 Exclusive; 1 gives lower 0 and passes, 10 gives upper 0
            // and fails, 5 passes.
            return (LowerBoundType == RangeBoundaryType.Ignore || lower > 0 || (lower == 0 && LowerBoundType == RangeBoundaryType.Inclusive)) &&
                   (UpperBoundType == RangeBoundaryType.Ignore || upper < 0 || (upper == 0 && UpperBoundType == RangeBoundaryType.Inclusive));
        }
    }
}
