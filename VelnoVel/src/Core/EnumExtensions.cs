using System;
using System.Globalization;
using System.Reflection;

namespace VelnoVel.Core
{
    /// <summary>
    /// Converts between enum members and their <see cref="EntityValueAttribute"/> values.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's entity value converted to T (e.g. an int value read as int?); default(T)
        /// when the member carries no value.
        /// </summary>
        public static T GetEnumEntityValue<T>(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : field.GetCustomAttribute<EntityValueAttribute>();
            if (attribute == null || attribute.Value == null)
                return default(T);
            if (attribute.Value is T typed)
                return typed;
            return (T)attribute.Value.ChangeType(typeof(T));
        }

        /// <summary>
        /// The member of enumType whose entity value equals value; throws ArgumentException when none does.
        /// </summary>
        public static object ToEnumFromEntityValue(string value, Type enumType, StringComparison comparison)
        {
            foreach (var field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetCustomAttribute<EntityValueAttribute>();
                if (attribute == null)
                    continue;
                var entityValue = attribute.Value == null ? null : Convert.ToString(attribute.Value, CultureInfo.InvariantCulture);
                if (string.Equals(entityValue, value, comparison))
                    return field.GetValue(null);
            }
            throw new ArgumentException("No member of " + enumType.Name + " has the entity value '" + value + "'.", nameof(value));
        }

        public static object ToEnumFromEntityValue(int? value, Type enumType, StringComparison comparison)
        {
            return ToEnumFromEntityValue(value?.ToString(CultureInfo.InvariantCulture), enumType, comparison);
        }
    }
}
