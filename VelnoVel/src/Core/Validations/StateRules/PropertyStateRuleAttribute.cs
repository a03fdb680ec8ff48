/*
 * Attribute for a field or property, allowed at most once, that carries the member name of a
 * property state rule. IsValidStateRule decides whether a method has the shape of such a rule. It
 * matches the model-state version except that the state parameter must be PropertyState or a
 * subclass.
 */
using System;
using System.Reflection;

namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// Property Rule Attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    [CoverageExclude]
    // ReSharper disable ClassNeverInstantiated.Global
    public sealed class PropertyStateRuleAttribute : StateRuleAttribute 
        // ReSharper restore ClassNeverInstantiated.Global        
    {
        #region constructors

        /// <summary>
        /// Property Rule Attribute constructor.
        /// </summary>
        /// <param name="memberName">Property name.</param>
        public PropertyStateRuleAttribute(string memberName)
            : base(memberName)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// This attribute does not accept a boolean result; every call throws
        /// NotSupportedException.
        /// </summary>
        protected override void SetStateResult(StatePropertyBag state, bool result)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A static rule must return void and take (PropertyState or a subclass, exactly the target
        /// type, ValidationContext). Example: static void Rule(PropertyState s, Order o,
        /// ValidationContext c) passes for target Order. The same signature with object in place of
        /// Order fails, because the type must match exactly.
        /// </summary>
        protected override bool IsValidStateRule(MethodInfo methodInfo, Type targetType)
        {
            var parameters = methodInfo.GetParameters();

            if (methodInfo.IsStatic)
            {
                if (typeof(void) == methodInfo.ReturnType && parameters.Length == 3)
                {
                    if ((parameters[0].ParameterType == typeof(PropertyState) || ReflectionTools.IsSubClassOf(parameters[0].ParameterType, typeof(PropertyState))) &&
                        parameters[1].ParameterType == targetType &&
                        parameters[2].ParameterType == typeof(ValidationContext))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // The instance form takes no model parameter: it must return void and take
                // (PropertyState or a subclass, ValidationContext).
                if (typeof(void) == methodInfo.ReturnType && parameters.Length == 2)
                {
                    if ((parameters[0].ParameterType == typeof(PropertyState) || ReflectionTools.IsSubClassOf(parameters[0].ParameterType, typeof(PropertyState))) &&
                        parameters[1].ParameterType == typeof(ValidationContext))
                    {
                        return true;
                    }
                }
            }

            // Every other shape is rejected.
            return false;
        }
        #endregion
    }
}
