// ReSharper disable RedundantExtendsListEntry

using System;
using System.Reflection;

namespace VelnoVel.Core.Validations.StateRules
{
    // ReSharper disable ClassNeverInstantiated.Global
    /// <summary>
    /// Defines a model rule attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    [CoverageExclude]
    public sealed class ModelStateRuleAttribute : StateRuleAttribute
    {
        #region constructors

        /// <summary>
        /// Specialized Model State Rule attribute constructor
        /// </summary>
        /// <param name="memberName"></param>
        public ModelStateRuleAttribute(string memberName) : base(memberName)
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
        /// Accepts a method as a model state rule only if it returns void and has the right
        /// parameters. A static method needs (ModelState or a subclass, exactly the target type,
        /// ValidationContext). Example: static void Check(ModelState s, Order o, ValidationContext
        /// c) passes when targetType is Order and fails when it is Customer.
        /// </summary>
        protected override bool IsValidStateRule(MethodInfo methodInfo, Type targetType)
        {
            var parameters = methodInfo.GetParameters();

            if (methodInfo.IsStatic)
            {
                if (typeof(void) == methodInfo.ReturnType && parameters.Length == 3)
                {
                    if ((parameters[0].ParameterType == typeof(ModelState) || ReflectionTools.IsSubClassOf(parameters[0].ParameterType, typeof(ModelState))) &&
                        parameters[1].ParameterType == targetType &&
                        parameters[2].ParameterType == typeof(ValidationContext))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // The instance form takes no model parameter, so it needs just two parameters:
                // (ModelState or a subclass, ValidationContext).
                if (typeof(void) == methodInfo.ReturnType && parameters.Length == 2)
                {
                    if ((parameters[0].ParameterType == typeof(ModelState) || ReflectionTools.IsSubClassOf(parameters[0].ParameterType, typeof(ModelState)))&&
                        parameters[1].ParameterType == typeof(ValidationContext))
                    {
                        return true;
                    }
                }
            }

            // Any other return type, parameter count or parameter type is rejected.
            return false;
        }
        #endregion
    }
}
