/*
 * State rule that refreshes the PropertyState of one named property. It points the validation
 * context at the model and that property name, then calls Validation.Instance.UpdatePropertyState.
 * The overload without a property name runs the update on every call. The overload with a property
 * name runs it only when Triggers contains that name. The constructors either create a fresh
 * PropertyState or take one that is passed in.
 */
using System;

namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// Property State Rule.
    /// </summary>
    public class PropertyStateRule : StateRule
    {
        private string _name;

        #region Constructors

        /// <summary>
        /// Property State Rule constructor.
        /// </summary>
        /// <param name="name">Property name.</param>
        /// <param name="triggers">Property triggers.</param>
        public PropertyStateRule(string name, string triggers)
            : base(new PropertyState(), triggers)
        {
            // The Name setter rejects null or empty names, so these constructors throw for them.
            // The parameterless constructor leaves Name null.
            Name = name;
        }

        /// <summary>
        /// Property State Rule constructor.
        /// </summary>
        public PropertyStateRule()
            : base(new PropertyState())
        {
        }

        public PropertyStateRule(PropertyState state, string name, string triggers)
            : base(state, triggers)
        {
            Name = name;
        }

        #endregion

        /// <summary>
        /// Property name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // A null or empty value throws; the old name is kept.
                Check.ArgumentNotNullOrEmptyString(value, "Name");
                _name = value;
            }
        }

        /// <summary>
        /// Property State.
        /// </summary>
        public PropertyState PropertyState
        {
            // The cast throws if State holds any other StatePropertyBag type. The constructors in
            // this class and this setter only ever store a PropertyState.
            get { return (PropertyState)State; }
            set { State = value; }
        }

        #region Methods

        /// <summary>
        /// Executes.
        /// </summary>
        /// <param name="model">Model.</param>
        /// <param name="context">Validation context.</param>
        public override void Execute(object model, ValidationContext context)
        {
            // The context is changed in place and keeps this Target and MemberName after the call.
            context.Target = model;
            context.MemberName = Name;
            Validation.Instance.UpdatePropertyState(PropertyState, context);
        }

        public override void Execute(object model, string propertyName, ValidationContext context)
        {
            // When Triggers is null, this overload never runs the update.
            if (Triggers != null && Triggers.Contains(propertyName))
            {
                context.Target = model;
                context.MemberName = Name;
                Validation.Instance.UpdatePropertyState(PropertyState, context);
            }
        }

        #endregion
    }
}
