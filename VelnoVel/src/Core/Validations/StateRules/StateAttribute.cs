using System;
using System.Linq;
using System.Reflection;

namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// Base of the state attributes (Required, Visible, ReadOnly, ...). On a property, MemberName
    /// names the rule method that decides the state (none: the state always holds); on a method,
    /// MemberName names the property and the method is the rule. A rule method returns bool and is
    /// either static (target, ValidationContext) or an instance method of the target (ValidationContext).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false)]
    public abstract class StateAttribute : Attribute, IStateRule
    {
        protected StateAttribute(string memberName)
        {
            MemberName = memberName;
        }

        public string MemberName { get; set; }

        public MethodInfo MethodInfo { get; set; }

        public BusinessEvents BusinessEvent { get; set; } = BusinessEvents.All;

        public Environments Environment { get; set; } = Environments.All;

        public bool CanExecute(ValidationContext context)
        {
            return (Environment & context.Environment) > 0 && (BusinessEvent & context.BusinessEvent) > 0;
        }

        /// <summary>
        /// Finds the rule method named by MemberName on the validator type, then on the target
        /// type; throws ArgumentException when neither has a fitting one.
        /// </summary>
        public void ResolveStateRule(Type target, Type validator)
        {
            if (string.IsNullOrEmpty(MemberName))
                return;

            const ReflectionFlags flags = ReflectionFlags.Public | ReflectionFlags.Instance | ReflectionFlags.Static | ReflectionFlags.FlattenHierarchy;
            MethodInfo = new[] { validator, target }
                .SelectMany(type => ReflectionTools.GetMethods(type, flags))
                .FirstOrDefault(method => method.Name == MemberName && IsValidStateRule(method, target));

            if (MethodInfo == null)
            {
                throw new ArgumentException("No state rule method '" + MemberName + "' of a fitting signature on " + validator.FullName + " or " + target.FullName + ".");
            }
        }

        public virtual void Execute(StatePropertyBag state, ValidationContext context)
        {
            var result = MethodInfo == null ||
                         (bool)(MethodInfo.IsStatic
                             ? MethodInfo.Invoke(null, new[] { context.Target, context })
                             : MethodInfo.Invoke(context.Target, new object[] { context }));
            SetStateResult(state, result);
        }

        protected abstract void SetStateResult(StatePropertyBag state, bool result);

        protected virtual bool IsValidStateRule(MethodInfo methodInfo, Type targetType)
        {
            var parameters = methodInfo.GetParameters();
            if (methodInfo.ReturnType != typeof(bool))
                return false;
            if (methodInfo.IsStatic)
            {
                return parameters.Length == 2 &&
                       ReflectionTools.IsAssignableFrom(parameters[0].ParameterType, targetType) &&
                       parameters[1].ParameterType == typeof(ValidationContext);
            }
            return parameters.Length == 1 &&
                   ReflectionTools.IsAssignableFrom(methodInfo.DeclaringType, targetType) &&
                   parameters[0].ParameterType == typeof(ValidationContext);
        }
    }
}
