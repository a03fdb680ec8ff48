namespace VelnoVel.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Provides extension methods for &lt;see cref="Object"/&gt;.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary> Helper method for encompassing enum type conversions among other things. </summary>
        public static object ChangeType(this object value, Type conversionType)
        {
            object convertedValue = null;

            // A null input always yields null, whatever the target type.
            if (value != null)
            {
                if (IsNullable(conversionType))
                {
                    // Convert.ChangeType cannot target Nullable<T> itself, so the conversion goes
                    // to the underlying type. The boxed result is still valid for a Nullable<T>
                    // property.
                    conversionType = Nullable.GetUnderlyingType(conversionType);
                }

                // The invariant culture makes text such as "1.5" parse the same way whatever the
                // device locale is.
                if (conversionType.IsEnum)
                {
                    convertedValue = value is string ? Enum.Parse(conversionType, (string)value) : Enum.ToObject(conversionType, value);
                }
                else
                {
                    convertedValue = Convert.ChangeType(value, conversionType, CultureInfo.InvariantCulture);
                }
            }

            return convertedValue;
        }

        /// <summary>
        /// Copies all properties assignable to one another from source to target, except all unassignable.
        /// Read-only properties are skipped.
        /// </summary>
        public static void CloneAllPropertiesFrom(this object targetModel, object sourceModel)
        {
            // Passing null for both exclusions copies every assignable, writable property with a
            // matching name.
            targetModel.CloneAllPropertiesFrom(sourceModel, null, null);
        }

        /// <summary>
        /// Copies identically named properties assignable to one another from source to target, except those
        /// contained in the exclusion list. Read-only properties are skipped.
        /// </summary>
        public static void CloneAllPropertiesFrom(this object targetModel, object sourceModel,
            IList<string> exclusionProperties)
        {
            targetModel.CloneAllPropertiesFrom(sourceModel, null, exclusionProperties);
        }

        /// <summary>
        /// Copies identically named properties assignable to one another from source to target, except those
        /// contain in the exclusion list. Read-only properties are skipped.
        /// </summary>
        public static void CloneAllPropertiesFrom(this object targetModel, object sourceModel, Type exclusionBaseType,
            IList<string> exclusionProperties)
        {
            // Materialised once because the target list is searched again for every source
            // property.
            var targetProperties = ReflectionTools.GetProperties(targetModel.GetType(), ReflectionFlags.Instance | ReflectionFlags.Public | ReflectionFlags.NonPublic | ReflectionFlags.FlattenHierarchy).ToArray();
            var sourceProperties = ReflectionTools.GetProperties(sourceModel.GetType(), ReflectionFlags.Instance | ReflectionFlags.Public | ReflectionFlags.NonPublic | ReflectionFlags.FlattenHierarchy);

            foreach (var sourcePropertyInfo in sourceProperties)
            {
                // The exclusion matches the declaring type exactly. Properties declared on types
                // derived from exclusionBaseType, or on its own bases, are still copied.
                if (exclusionBaseType == null || sourcePropertyInfo.DeclaringType != exclusionBaseType)
                {
                    // Names are matched with default string equality, so the exclusion list is
                    // case-sensitive.
                    if (exclusionProperties == null || !exclusionProperties.Contains(sourcePropertyInfo.Name))
                    {
                        var propertyInfoCopy = sourcePropertyInfo;
                        // Matching is by exact, case-sensitive name, and the first target property
                        // with that name is used.
                        var targetPropertyInfo = targetProperties.FirstOrDefault(p => p.Name == propertyInfoCopy.Name);

                        // Read-only target properties are skipped here, so a property without a
                        // setter never causes an exception in the copy.
                        if (targetPropertyInfo != null && ReflectionTools.IsAssignableFrom(targetPropertyInfo.PropertyType, sourcePropertyInfo.PropertyType) && targetPropertyInfo.CanWrite)
                        {
                            // The declared property types were already found assignable above.
                            // Passing true lets the value be converted rather than rejected when
                            // its runtime check fails.
                            targetModel.SetPropertyValue(sourcePropertyInfo.Name, sourcePropertyInfo.GetValue(sourceModel, null), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a public property value from source object to current object.
        /// </summary>
        /// <param name="model">Target object.</param>
        /// <param name="propertyName">The public property name on the target object.</param>
        /// <param name="sourceModel">The source object.</param>
        /// <param name="sourceModelPropertyName">The public property name on the source object.</param>
        public static void CopyObjectValue(this object model, string propertyName, object sourceModel,
            string sourceModelPropertyName)
        {
            var sourceValue = sourceModel.RetrievePropertyValue(sourceModelPropertyName);
            var sourcePropertyType = sourceModel.RetrievePropertyInfo(sourceModelPropertyName).PropertyType;
            var targetPropertyType = model.RetrievePropertyInfo(propertyName).PropertyType;

            // Assignability is judged on the declared property types, not on the runtime type of
            // sourceValue.
            if (ReflectionTools.IsAssignableFrom(targetPropertyType, sourcePropertyType))
            {
                // SetPropertyValue checks the actual value again. A null copied into a property
                // that is neither nullable nor string is rejected there with ArgumentException.
                model.SetPropertyValue(propertyName, sourceValue);
            }
            else
            {
                throw new ArgumentException("The type of the property you are trying to set must be assignable from the property you are copying");
            }
        }

        /// <summary>
        /// Uses ReflectionTools to identify nullable types
        /// </summary>
        public static bool IsNullable(this Type type)
        {
            return ReflectionTools.IsNullable(type);
        }

        /// <summary>
        /// Indicates whether or not a particular property is defined on an item.
        /// </summary>
        /// <param name="item">The object to query for a value.</param>
        /// <param name="propertyName">A literal value containing the name of the property.</param>
        /// <returns>A value indicating whether or not the property is visible on the specified object.</returns>
        public static bool IsPropertyDefined(this object item, string propertyName)
        {
            // True for any property the lookup resolves on the runtime type, not only public ones
            // visible at compile time.
            return item.RetrievePropertyInfo(propertyName, false) != null;
        }

        /// <summary>
        /// Gives intellisense access to the value of a particular property.
        /// </summary>
        /// <param name="itemWithProperty">The object to query for a value.</param>
        /// <param name="propertyName">A literal value containing the name of the property.</param>
        /// <param name="throwExceptionIfNotFound">Denotes whether or not to throw an exception if the property is not found.</param>
        /// <returns>A PropertyInfo object for the specified property.</returns>
        public static PropertyInfo RetrievePropertyInfo(
            this object itemWithProperty,
            string propertyName,
            bool throwExceptionIfNotFound
        )
        {
            var propertyInfo = ReflectionTools.GetPropertyInfo(itemWithProperty.GetType(), propertyName);

            // With throwExceptionIfNotFound false, a missing property yields null, which
            // IsPropertyDefined and the try-pattern methods rely on.
            if (propertyInfo == null && throwExceptionIfNotFound)
            {
                throw new ArgumentException("Could not find property " + propertyName + " on type " + itemWithProperty.GetType());
            }

            return propertyInfo;
        }

        /// <summary>
        /// Gives intellisense access to the value of a particular property.
        /// </summary>
        /// <param name="itemWithProperty">The object to query for a value.</param>
        /// <param name="propertyName">A literal value containing the name of the property.</param>
        /// <returns>A PropertyInfo object for the specified property.</returns>
        public static PropertyInfo RetrievePropertyInfo(
            this object itemWithProperty,
            string propertyName
        )
        {
            // Throws ArgumentException naming the property and type when the property is absent.
            return itemWithProperty.RetrievePropertyInfo(propertyName, true);
        }

        /// <summary>
        /// Gets a value from a property or throws an exception if the property isn't found.
        /// </summary>
        /// <typeparam name="T">The type of the return value.</typeparam>
        /// <param name="itemWithValue">The item with property.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns> The value from the property. </returns>
        public static T RetrievePropertyValue<T>(this object itemWithValue, string propertyName)
        {
            return ReflectionTools.GetPropertyValue<T>(itemWithValue.GetType(), propertyName, itemWithValue);
        }

        /// <summary>
        /// Gives intellisense access to the value of a particular property.
        /// </summary>
        /// <param name="itemWithValue">The object to query for a value.</param>
        /// <param name="propertyName">A literal value containing the name of the property.</param>
        /// <param name="nestedPropertyMarker">The character to be used for nested property retrieval</param>
        /// <returns>The value from the property specified.</returns>
        public static object RetrievePropertyValue(
            this object itemWithValue,
            string propertyName,
            char nestedPropertyMarker = '.'
            )
        {
            object val;
            var marker = nestedPropertyMarker.ToString();
            if (propertyName.Contains(marker))
            {
                // Splits on the first marker only. For "Site.Address.City" the value of "Site" is
                // resolved, then "Address.City" is resolved on that value recursively.
                var index = propertyName.IndexOf(marker);
                var objName = propertyName.Substring(0, index);
                // objName holds no marker, so this call always takes the plain lookup branch.
                var firstObj = RetrievePropertyValue(itemWithValue, objName);
                var open = propertyName.Substring(index + 1, propertyName.Length - index - 1);
                val = RetrievePropertyValue(firstObj, open, nestedPropertyMarker);
            }
            else
            {
                // A name without the marker is a single-level lookup on the runtime type of the
                // object.
                val = ReflectionTools.GetPropertyValue(itemWithValue.GetType(), propertyName, itemWithValue);
            }

            return val;
        }

        /// <summary>
        /// Loops through parameters and retrieves types for all parameters
        /// </summary>
        /// <param name="parameters">parameters used to determine the return value</param>
        /// <returns>array of types that represent the type of parameters passed in</returns>
        public static Type[] RetrieveTypesForParameters(this object[] parameters)
        {
            Type[] types;
            if (parameters != null)
            {
                // The result has one entry per parameter, in the same order, taken from each
                // argument's runtime type rather than a declared parameter type; a null argument
                // has none and counts as object.
                types = new Type[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    types[i] = (parameters[i])?.GetType() ?? typeof(object);
                }
            }
            else
            {
                // return an empty type array instead, because null will cause an exception
                types = new Type[0];
            }

            return types;
        }

        /// <summary>
        /// Sets a value to a property on any object.
        /// The value will not be set if the property type and the value type aren't assignable.
        /// </summary>
        /// <param name="item">The item with property.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="valueToSet">Object to set on the property.</param>
        /// <param name="skipAssignableCheck">Denotes whether or not to do a check to determine if the property type is assignable from the assigned value's type</param>
        public static void SetPropertyValue(this object item, string propertyName, object valueToSet, bool skipAssignableCheck)
        {
            item.SetPropertyValue(propertyName, valueToSet, skipAssignableCheck, true);
        }

        /// <summary>
        /// Sets a value to a property on any object.
        /// The value will not be set if the property type and the value type aren't assignable.
        /// </summary>
        /// <param name="item">The item with property.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="valueToSet">Object to set on the property.</param>
        public static void SetPropertyValue(this object item, string propertyName, object valueToSet)
        {
            item.SetPropertyValue(propertyName, valueToSet, false);
        }

        /// <summary>
        /// try-pattern equivalent to RetrievePropertyValue.
        /// Will return null if the property does not exist or the value is null.
        /// </summary>
        /// <param name="itemWithValue">The item with value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The value of the property if it exists.</returns>
        public static object TryRetrievePropertyValue(this object itemWithValue, string propertyName)
        {
            object val = null;
            // The lookup does not throw. A missing property and a property holding null both
            // return null, so callers cannot tell them apart.
            var propertyInfo = itemWithValue.RetrievePropertyInfo(propertyName, false);
            if (propertyInfo != null)
            {
                val = propertyInfo.GetValue(itemWithValue, null);
            }

            return val;
        }

        /// <summary>
        /// try-pattern equivalent of SetPropertyValue.
        /// Does nothing if the property does not exist.
        /// </summary>
        /// <param name="item">The item with property.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="valueToSet">The value to set.</param>
        public static void TrySetPropertyValue(this object item, string propertyName, object valueToSet)
        {
            // Only a missing property is tolerated here. Because skipAssignableCheck is false, a
            // type mismatch on an existing property still throws ArgumentException.
            item.SetPropertyValue(propertyName, valueToSet, false, false);
        }

        private static void SetPropertyValue(this object item, string propertyName, object valueToSet, bool skipAssignableCheck, bool throwExceptionIfNotFound)
        {
            var propertyInfo = item.RetrievePropertyInfo(propertyName, throwExceptionIfNotFound);
            if (propertyInfo != null)
            {
                // Null when valueToSet is null. The null case is handled before IsAssignableFrom
                // is reached, unless the property is neither nullable nor string.
                var valueType = valueToSet?.GetType();

                // Null is written directly only when the property type is Nullable<T> or string. A
                // null for any other type falls through to the else branch. Otherwise the runtime
                // type of the value, not a declared type, must be assignable to the property type.
                if ((valueToSet == null && (propertyInfo.PropertyType.IsNullable() || ((propertyInfo.PropertyType) == typeof(string)))) || ReflectionTools.IsAssignableFrom(propertyInfo.PropertyType, valueType))
                {
                    propertyInfo.SetValue(item, valueToSet, null);
                }
                else
                {
                    if (skipAssignableCheck)
                    {
                        // Reached only when the value's runtime type is not assignable. ChangeType
                        // unwraps Nullable<T> and converts with the invariant culture, so the
                        // string "42" set on an int? property becomes 42. A value that cannot be
                        // converted makes Convert.ChangeType throw.
                        propertyInfo.SetValue(item, valueToSet.ChangeType(propertyInfo.PropertyType), null);
                    }
                    else
                    {
                        throw new ArgumentException("Cannot set value for " + propertyName + " - type mismatch!", nameof(valueToSet));
                    }
                }
            }
        }
    }
}
