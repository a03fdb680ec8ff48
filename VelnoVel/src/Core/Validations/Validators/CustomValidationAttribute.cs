using System;
using System.Linq;
using System.Reflection;

namespace VelnoVel.Core.Validations.Validators
{
    /// <summary>
    /// Links a member to a validation method of the validator type: static bool M(value,
    /// ValidationContext, Notification). On a property, MemberName names the method; on a method,
    /// MemberName names the property it validates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CustomValidationAttribute : ValidatorAttribute
    {
        public CustomValidationAttribute(string memberName)
        {
            MemberName = memberName;
        }

        public string MemberName { get; private set; }

        /// <summary>
        /// Builds a validator calling the validator type's public static method of that name and
        /// signature; false when there is none.
        /// </summary>
        public static bool TryCreateCustomValidator(Type targetType, Type validatorType, string methodName, out CustomValidator customValidator)
        {
            var method = validatorType.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .FirstOrDefault(m => m.Name == methodName && IsValidationMethod(m));
            customValidator = method == null ? null : new CustomValidator(method) { TargetType = targetType, ValidatorType = validatorType };
            return customValidator != null;
        }

        protected override Validator DoCreateValidator(Type targetType, Type validatorType)
        {
            CustomValidator customValidator;
            if (!TryCreateCustomValidator(targetType, validatorType, MemberName, out customValidator))
            {
                throw new ArgumentException("No validation method '" + MemberName + "' of a fitting signature on " + validatorType.FullName + ".");
            }
            return customValidator;
        }

        private static bool IsValidationMethod(MethodInfo method)
        {
            var parameters = method.GetParameters();
            return method.ReturnType == typeof(bool) && parameters.Length == 3 &&
                   parameters[1].ParameterType == typeof(ValidationContext) &&
                   parameters[2].ParameterType == typeof(Notification);
        }
    }
}
