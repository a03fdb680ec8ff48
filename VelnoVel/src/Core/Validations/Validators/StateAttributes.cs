using System;
using VelnoVel.Core.Validations.StateRules;

namespace VelnoVel.Core.Validations.Validators
{
    /// <summary>
    /// The member is required while its trigger rule holds (always without one); it also gets a
    /// <see cref="RequiredValidator"/>.
    /// </summary>
    public sealed class RequiredAttribute : StateAttribute
    {
        public RequiredAttribute(string triggerRule = null) : base(triggerRule)
        {
        }

        public Validator CreateValidator(Type targetType, Type validatorType)
        {
            return new RequiredValidator(this)
            {
                TargetType = targetType,
                ValidatorType = validatorType,
                Environment = Environment,
                BusinessEvent = BusinessEvent
            };
        }

        protected override void SetStateResult(StatePropertyBag state, bool result)
        {
            ((PropertyState)state).IsRequired = result;
        }
    }

    /// <summary>
    /// The member is shown while its trigger rule holds (always without one).
    /// </summary>
    public sealed class VisibleAttribute : StateAttribute
    {
        public VisibleAttribute(string triggerRule = null) : base(triggerRule)
        {
        }

        protected override void SetStateResult(StatePropertyBag state, bool result)
        {
            ((PropertyState)state).IsVisible = result;
        }
    }

    /// <summary>
    /// The member cannot be edited while its trigger rule holds (always without one).
    /// </summary>
    public sealed class ReadOnlyAttribute : StateAttribute
    {
        public ReadOnlyAttribute(string triggerRule = null) : base(triggerRule)
        {
        }

        protected override void SetStateResult(StatePropertyBag state, bool result)
        {
            ((PropertyState)state).IsReadOnly = result;
        }
    }

    /// <summary>
    /// The member does not apply while its trigger rule holds (always without one).
    /// </summary>
    public sealed class NotApplicableAttribute : StateAttribute
    {
        public NotApplicableAttribute(string triggerRule = null) : base(triggerRule)
        {
        }

        protected override void SetStateResult(StatePropertyBag state, bool result)
        {
            ((PropertyState)state).IsApplicable = !result;
        }
    }

    /// <summary>
    /// The member's value is calculated while its trigger rule holds (always without one), so it
    /// cannot be edited then.
    /// </summary>
    public sealed class CalculatedAttribute : StateAttribute
    {
        public CalculatedAttribute(string triggerRule = null) : base(triggerRule)
        {
        }

        protected override void SetStateResult(StatePropertyBag state, bool result)
        {
            ((PropertyState)state).IsReadOnly = result;
        }
    }
}
