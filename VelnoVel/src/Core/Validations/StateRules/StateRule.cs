namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// A state object and the '|'-separated names of the properties whose change re-evaluates it.
    /// </summary>
    public abstract class StateRule
    {
        protected StateRule(StatePropertyBag state) : this(state, null)
        {
        }

        protected StateRule(StatePropertyBag state, string triggers)
        {
            State = state;
            Triggers = triggers;
        }

        public StatePropertyBag State { get; protected set; }

        public string Triggers { get; set; }

        public abstract void Execute(object model, ValidationContext context);

        public abstract void Execute(object model, string propertyName, ValidationContext context);
    }
}
