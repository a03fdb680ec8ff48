using System;

namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// State attribute whose rule method fills the state object itself: static (state, target,
    /// ValidationContext) or an instance method of the target (state, ValidationContext).
    /// </summary>
    public abstract class StateRuleAttribute : StateAttribute
    {
        protected StateRuleAttribute(string memberName) : base(memberName)
        {
        }

        public override void Execute(StatePropertyBag state, ValidationContext context)
        {
            if (MethodInfo.IsStatic)
                MethodInfo.Invoke(null, new[] { state, context.Target, context });
            else
                MethodInfo.Invoke(context.Target, new object[] { state, context });
        }
    }
}
