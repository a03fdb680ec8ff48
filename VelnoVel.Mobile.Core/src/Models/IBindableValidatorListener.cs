/*
 * Callback contract with two hooks, each handed a ValidationContext: one general, one
 * property-level.
 */
using VelnoVel.Core.Validations;

namespace VelnoVel.Mobile.Core.Models
{
    public interface IBindableValidatorListener
    {
        void OnValidate(ValidationContext context);
        void OnValidateProperty(ValidationContext context);
    }
}
