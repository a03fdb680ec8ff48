using System;

namespace VelnoVel.Core
{
    /// <summary>
    /// The value an enum member stands for when stored or sent (a char, string or number, or null).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EntityValueAttribute : Attribute
    {
        public EntityValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
