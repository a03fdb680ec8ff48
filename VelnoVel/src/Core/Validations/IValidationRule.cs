/*
 * A rule that checks one value in a context, writing into a Notification and returning a bool.
 */
namespace VelnoVel.Core.Validations
{
    public interface IValidationRule : IRule
    {
        bool Validate(object value, ValidationContext context, Notification results);
    }
}
