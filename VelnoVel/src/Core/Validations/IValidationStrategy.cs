/*
 * Runs an IValidation for one context, writing into a Notification and returning a bool.
 */
namespace VelnoVel.Core.Validations
{
    public interface IValidationStrategy
    {
        bool Execute(IValidation validation, ValidationContext context, Notification results);
    }
}
