/*
 * Thin reflection helpers. Most of them cast ReflectionFlags straight to BindingFlags, so the two
 * enums must keep matching values. The rest add small rules on top of plain reflection: interfaces
 * gather the properties of the interfaces they extend, and property lookup walks the base types so
 * a hidden property resolves to its most derived declaration. Nullable types are unwrapped for
 * type codes, and the collection test tells sequences of objects from single values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoVel.Core
{
    /// <summary>
    /// Reflection helpers taking <see cref="ReflectionFlags"/>, whose values are those of BindingFlags.
    /// </summary>
    public static class ReflectionTools
    {
        public static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            // Shorthand for the PublicProperties flag set.
            return GetProperties(type, ReflectionFlags.PublicProperties);
        }

        public static IEnumerable<PropertyInfo> GetProperties(this Type type, ReflectionFlags flags)
        {
            // The cast passes every bit through unchecked, including any that BindingFlags does
            // not define.
            return type.GetProperties((BindingFlags)flags);
        }

        /// <summary>
        /// Like GetProperties, but an interface also yields the properties of the interfaces it extends.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertiesRecursively(this Type type, ReflectionFlags flags)
        {
            // Reflection on an interface returns only the properties it declares itself, hence the
            // extra step below.
            var properties = type.GetProperties((BindingFlags)flags);
            if (!type.IsInterface)
                return properties;
            // On an interface, GetInterfaces lists every ancestor, so deep chains are covered. A
            // property declared in more than one of them appears once for each; nothing removes
            // duplicates.
            return properties.Concat(type.GetInterfaces().SelectMany(i => i.GetProperties((BindingFlags)flags)));
        }

        public static FieldInfo[] GetFields(this Type type, ReflectionFlags flags)
        {
            return type.GetFields((BindingFlags)flags);
        }

        public static IEnumerable<MethodInfo> GetMethods(Type type, ReflectionFlags flags)
        {
            return type.GetMethods((BindingFlags)flags);
        }

        /// <summary>
        /// The public or non-public instance property of that name, the most derived one when a
        /// property is hidden; null when there is none.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            // DeclaredOnly makes each step look at one class only. Walking down from the given
            // type means the first match is the most derived declaration. This avoids the
            // AmbiguousMatchException that Type.GetProperty raises for a hidden property. Names
            // are compared case-sensitively.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var current = type; current != null; current = current.BaseType)
            {
                var property = current.GetProperties(flags).FirstOrDefault(p => p.Name == propertyName);
                if (property != null)
                    return property;
            }
            // Reached once the walk has passed the top of the hierarchy with no match.
            return null;
        }

        /// <summary>
        /// Throws ArgumentException when the type has no such property.
        /// </summary>
        public static object GetPropertyValue(Type type, string propertyName, object instance)
        {
            var property = GetPropertyInfo(type, propertyName);
            if (property == null)
                throw new ArgumentException("Could not find property " + propertyName + " on type " + type, nameof(propertyName));
            // Only instance properties are searched, so instance must be an object of the type.
            return property.GetValue(instance, null);
        }

        public static T GetPropertyValue<T>(Type type, string propertyName, object instance)
        {
            // A plain cast. A wrong type throws InvalidCastException, and a null value with a
            // value-type T throws NullReferenceException.
            return (T)GetPropertyValue(type, propertyName, instance);
        }

        public static T FindCustomAttribute<T>(MemberInfo member) where T : Attribute
        {
            return FindCustomAttributes<T>(member).FirstOrDefault();
        }

        public static IEnumerable<T> FindCustomAttributes<T>(MemberInfo member) where T : Attribute
        {
            // inherit is passed as true. FindCustomAttribute above returns the first result or
            // null.
            return member.GetCustomAttributes(typeof(T), true).Cast<T>();
        }

        public static IEnumerable<T> GetCustomAttributes<T>(Type type, bool inherit) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), inherit).Cast<T>();
        }

        public static bool IsAssignableFrom(Type type, Type otherType)
        {
            return type.IsAssignableFrom(otherType);
        }

        public static bool IsSubClassOf(Type type, Type baseType)
        {
            return type.IsSubclassOf(baseType);
        }

        public static Type[] GetGenericArguments(Type type)
        {
            return type.GetGenericArguments();
        }

        public static Type[] GetInterfaces(Type type)
        {
            return type.GetInterfaces();
        }

        public static TypeCode GetTypeCode(Type type)
        {
            // Unwrapping first gives int? the code Int32 rather than Object.
            return Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
        }

        public static bool IsNullable(Type type)
        {
            // True only for Nullable<T>. A reference type gives false.
            return Nullable.GetUnderlyingType(type) != null;
        }

        public static bool IsClass(Type type)
        {
            return type.IsClass;
        }

        public static bool IsEnum(Type type)
        {
            return type.IsEnum;
        }

        public static bool IsGenericType(Type type)
        {
            return type.IsGenericType;
        }

        /// <summary>
        /// True for a property holding a sequence of objects (IEnumerable of a class other than
        /// string); strings and arrays of values such as byte[] are single values.
        /// </summary>
        public static bool IsCollection(PropertyInfo property)
        {
            var type = property.PropertyType;
            // string is ruled out first because it implements IEnumerable of char.
            if (type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type))
                return false;
            // GetInterfaces does not list the type itself, so a property typed as IEnumerable<T>
            // is checked directly. For any other type, the first IEnumerable<> interface found
            // decides.
            var sequence = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            // Examples: List<Order> gives true, because Order is a class. byte[] gives false,
            // because byte is not a class. List<string> gives false. A non-generic ArrayList has
            // no IEnumerable<>, so it gives false.
            return sequence != null && sequence.GetGenericArguments()[0].IsClass && sequence.GetGenericArguments()[0] != typeof(string);
        }
    }
}
