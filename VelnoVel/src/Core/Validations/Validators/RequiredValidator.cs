/*
 * Validates a member only while its Required rule holds: the rule writes IsRequired into a new
 * PropertyState, and a value is missing when it is null or a blank string.
 */
using VelnoVel.Core.Resources;
using VelnoVel.Core.Validations.StateRules;

namespace VelnoVel.Core.Validations.Validators
{
    /// <summary>
    /// Fails for a missing value (null or a blank string) while the member's Required rule holds.
    /// </summary>
    public class RequiredValidator : Validator
    {
        private readonly RequiredAttribute _rule;

        public RequiredValidator(RequiredAttribute rule) : base(null)
        {
            _rule = rule;
        }

        protected override string DefaultMessageTemplate
        {
            get { return ValidationMessages.E5001; }
        }

        protected internal override bool DoValidate(object value, ValidationContext context, Notification results)
        {
            // A fresh state on each call keeps one run's result from reaching the next.
            var state = new PropertyState();
            _rule.Execute(state, context);
            // Example: while required, "  " fails, while 0 and false pass because they are
            // non-null non-strings.
            if (!state.IsRequired || (value != null && !(value is string text && string.IsNullOrWhiteSpace(text))))
            {
                return true;
            }

            results.Add(LogValidationResult(FormatMessage(context.MemberName), context.Target, context.MemberName));
            return false;
        }
    }
}
