/*
 * State rule handler built with false as the second base argument, whose equality compares only
 * ModelType.
 */
using System.ComponentModel;

namespace VelnoVel.Core.Validations.StateRules
{
    public class NullStateRuleHandler : StateRuleHandler
    {
        public NullStateRuleHandler(INotifyPropertyChanged model)
            : base(model, false)
        {
        }

        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                var nullStateRuleHandlerObj = obj as NullStateRuleHandler;
                // Two of these handlers for the same model type are equal; any other handler type,
                // or a different model type, compares unequal.
                return nullStateRuleHandlerObj != null && nullStateRuleHandlerObj.ModelType == ModelType;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
