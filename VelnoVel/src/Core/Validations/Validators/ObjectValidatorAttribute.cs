using System;

namespace VelnoVel.Core.Validations.Validators
{
    /// <summary>
    /// Marks a member holding an object that is validated with its own rules.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ObjectValidatorAttribute : Attribute
    {
    }
}
