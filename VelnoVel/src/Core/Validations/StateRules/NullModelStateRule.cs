/*
 * Both Execute overloads of this model state rule are empty, so running it leaves the model and
 * the context unchanged.
 */
namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// Null Model State rule
    /// </summary>
    public class NullModelStateRule : ModelStateRule
    {
        public NullModelStateRule()
        {
        }

        public override void Execute(object model, ValidationContext context)
        {
        }

        public override void Execute(object model, string propertyName, ValidationContext context)
        {
        }
    }
}
