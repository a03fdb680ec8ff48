using System.Reflection;

namespace VelnoVel.Core.Validations.Validators
{
    /// <summary>
    /// Runs a static validation method (value, ValidationContext, Notification) that adds its own
    /// results and returns whether the value passed.
    /// </summary>
    public class CustomValidator : Validator
    {
        public CustomValidator(MethodInfo method) : base(null)
        {
            Check.ArgumentNotNull(method, "method");
            Method = method;
        }

        public MethodInfo Method { get; private set; }

        protected override string DefaultMessageTemplate
        {
            get { return string.Empty; }
        }

        protected internal override bool DoValidate(object value, ValidationContext context, Notification results)
        {
            return (bool)Method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new[] { value, context, results }, null);
        }
    }
}
