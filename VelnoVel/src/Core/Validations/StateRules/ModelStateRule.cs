/*
 * Asks the shared Validation instance to refresh a ModelState for a model's trigger properties.
 * One overload checks every trigger, and the other reacts only to one changed property that occurs
 * in the trigger text.
 */
namespace VelnoVel.Core.Validations.StateRules
{
    public class ModelStateRule : StateRule
    {
        public ModelStateRule() : base(new ModelState())
        {
        }

        public ModelStateRule(ModelState state, string triggers) : base(state, triggers)
        {
        }

        public ModelState ModelState => (ModelState) State;

        /// <summary>
        /// Strips spaces and splits on '|', so "Name | Age" becomes "Name" and "Age". The same
        /// context is reused for each, so MemberName is left holding the last trigger.
        /// </summary>
        public override void Execute(object model, ValidationContext context)
        {
            context.Target = model;

            string[] properties = Triggers.Replace(" ", "").Split('|');

            foreach (string property in properties)
            {
                context.MemberName = property;
                Validation.Instance.UpdateModelState(ModelState, context);
            }
        }

        public override void Execute(object model, string propertyName, ValidationContext context)
        {
            if (Triggers.Contains(propertyName))
            {
                context.Target = model;
                context.MemberName = propertyName;
                Validation.Instance.UpdateModelState(ModelState, context);
            }
        }
    }
}
