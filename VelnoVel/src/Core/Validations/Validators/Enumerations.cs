/*
 * Comparison operators and range boundary modes for validators; a boundary can be ignored,
 * included or excluded.
 */
namespace VelnoVel.Core.Validations.Validators
{
    public enum ComparisonOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual
    }

    public enum RangeBoundaryType
    {
        Ignore,
        Inclusive,
        Exclusive
    }
}
