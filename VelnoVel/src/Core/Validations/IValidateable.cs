/*
 * Lets an object supply its own ValidationContext and IValidationMap for validation.
 */
namespace VelnoVel.Core.Validations
{
    public interface IValidateable
    {
        ValidationContext GetContext();
        IValidationMap GetValidationMap();
    }
}
