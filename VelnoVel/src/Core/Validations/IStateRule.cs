/*
 * A rule applied to a StatePropertyBag in a context; unlike IValidationRule.Validate, Execute
 * returns nothing.
 */
using VelnoVel.Core.Validations.StateRules;

namespace VelnoVel.Core.Validations
{
    public interface IStateRule : IRule
    {
        void Execute(StatePropertyBag state, ValidationContext context);
    }
}
