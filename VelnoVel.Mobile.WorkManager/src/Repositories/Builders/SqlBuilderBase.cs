/*
 * Turns model objects into parameterized SQLite INSERT and UPDATE text by reflecting over their
 * properties. GetPropertiesForSQLite picks the columns: each property from ReflectionTools, minus
 * those marked with SQLite's Ignore attribute. It caches that list per type in a static dictionary
 * guarded by a lock. The builders then drop any names in the caller's ignore set, use property
 * names as column names, and read values through GetPropertyValue in the same order, so the '?'
 * placeholders follow the parameter array. Subclasses supply table names, ignore sets and WHERE
 * text, and get back SqlBuilderResult objects pairing statement and parameters.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{

    public abstract class SqlBuilderBase
    {
        /// <summary>
        /// Compared in BuildInsertStatements against a row's value count plus its column count.
        /// </summary>
        public const int SqliteMaxParameterCount = 999;
        /// <summary>
        /// Keyed by type name plus the ignore flag, e.g. "SyncRecord_True"; the same list instance
        /// is handed to every caller, so callers must not modify it.
        /// </summary>
        private static readonly Dictionary<string, List<PropertyInfo>> _propertyCache = new Dictionary<string, List<PropertyInfo>>();
        /// <summary>
        /// Guards every read and write of _propertyCache, since Dictionary is not safe for
        /// concurrent access.
        /// </summary>
        private static readonly object _reflectionLock = new object();

        /// <summary>
        /// Reads a property value for use as a SQL parameter; a null instance or property yields
        /// null instead of throwing.
        /// </summary>
        public static object GetPropertyValue(object instance, PropertyInfo property, bool convertEnumsToValues = false)
        {
            if (instance == null || property == null)
            {
                return null;
            }

            // Convert Enumerators to their index
            if (property.PropertyType.IsEnum && convertEnumsToValues)
            {
                // Nullable enum properties are not IsEnum, so they skip this and come back as enum
                // values; the unboxing cast needs an enum whose underlying type is int.
                return (int)property.GetValue(instance);
            }
            
            return property.GetValue(instance);
        }

        /// <summary>
        /// The batch builder yields exactly one result per item, so First() gets the statement for
        /// this single item.
        /// </summary>
        protected static SqlBuilderResult BuildInsertStatement<T>(T instance, string tableName, HashSet<string> ignoreProperties = null)
        {
            return BuildInsertStatements(new List<T> { instance }, tableName, ignoreProperties).First();
        }

        /// <summary>
        /// Builds one single-row INSERT per item; every row shares the column list and placeholder
        /// tuple computed once from T, and an empty list returns an empty result without
        /// reflecting.
        /// </summary>
        protected static List<SqlBuilderResult> BuildInsertStatements<T>(List<T> instanceItems, string tableName, HashSet<string> ignoreProperties = null)
        {
            var results = new List<SqlBuilderResult>();
            
            if (!instanceItems.Any())
            {
                return results;
            }

            var commaSeparatedColumns = new StringBuilder();
            var commaSeparatedValuesParameters = new StringBuilder();

            // The ignore filter runs per call on the cached list, so different callers can drop
            // different columns of the same type.
            var properties = GetPropertiesForSQLite<T>()
                .Where(x => ignoreProperties == null || !ignoreProperties.Contains(x.Name))
                .ToList();

            foreach (var property in properties)
            {
                commaSeparatedColumns.Append(property.Name + ",");
                commaSeparatedValuesParameters.Append("?,");
            }

            // For columns A and B in table T this gives "INSERT INTO T (A,B) VALUES", with the
            // loop's trailing comma trimmed.
            var sqlStatementPrefix = string.Format(CultureInfo.InvariantCulture, "INSERT INTO {0} ({1}) VALUES", tableName, commaSeparatedColumns.ToString().TrimEnd(','));
            // Becomes "(?,?)," with one '?' per column; the trailing comma is trimmed again when
            // each statement is assembled.
            var sqlParameters = "(" + commaSeparatedValuesParameters.ToString().TrimEnd(',') + "),";

            foreach (var instance in instanceItems)
            {
                var parameters = new List<object>();
                var values = new StringBuilder();

                // Values are read in column order with enums converted to int, so parameter n
                // binds to column n.
                parameters.AddRange(properties.Select(property => GetPropertyValue(instance, property, true)));
        
                values.Append(sqlParameters);

                // Either branch adds exactly one result for this item, so the output has as many
                // entries as the input list.
                if (parameters.Count + properties.Count > SqliteMaxParameterCount)
                {
                    results.Add(new SqlBuilderResult(sqlStatementPrefix.ToString() + " " + values.ToString().TrimEnd(','), parameters.ToArray()));
                    parameters = null;
                    values = null;
                }
                if (parameters != null)
                {
                    results.Add(new SqlBuilderResult(sqlStatementPrefix.ToString() + " " + values.ToString().TrimEnd(','), parameters.ToArray()));
                }
            }
            return results;
        }

        /// <summary>
        /// Fills a caller-supplied format string: {0} receives the "Col= ?" list, and {1} and {2}
        /// receive the connection id and id as invariant-culture text. Literal braces in
        /// sqlStatement must therefore be doubled.
        /// </summary>
        protected static SqlBuilderResult BuildSqlResultRequestForUpdate<T>(string sqlStatement, T instance, int userConnectionId, long id, HashSet<string> ignoreProperties = null)
        {
            var properties = GetPropertiesForSQLite<T>();
            var sqlParameters = new object[properties.Count];
            var updateClause = string.Empty;
            var i = 0;

            // i counts only the properties that pass the filter, so the filled slots follow the
            // placeholder order in updateClause.
            properties.Where(x => ignoreProperties == null || !ignoreProperties.Contains(x.Name)).ProcessEach(property =>
            {
                updateClause += property.Name + "= ?,\r\n";
                sqlParameters[i] = GetPropertyValue(instance, property, true);
                i++;
            });

            // TrimEnd strips the final comma and line break together, e.g. "A= ?,\r\nB= ?,\r\n"
            // becomes "A= ?,\r\nB= ?".
            var result = string.Format(CultureInfo.InvariantCulture, sqlStatement, updateClause.TrimEnd(new[] { ',', '\r', '\n' }), userConnectionId, id);
            return new SqlBuilderResult(result, sqlParameters);
        }

        /// <summary>
        /// The fixed WHERE text is returned for the single item through a callback that ignores its
        /// argument.
        /// </summary>
        protected static SqlBuilderResult BuildUpdateStatement<T>(T instance, string tableName, string whereClause, HashSet<string> ignoreProperties = null)
        {
            return BuildUpdateStatements(new List<T> { instance }, tableName, x => whereClause, ignoreProperties).First();
        }

        protected static SqlBuilderResult BuildUpdateStatement<T>(T instance, string tableName, Func<T, string> whereCallback, HashSet<string> ignoreProperties = null)
        {
            return BuildUpdateStatements(new List<T> { instance }, tableName, whereCallback, ignoreProperties).First();
        }

        /// <summary>
        /// Builds one UPDATE per item from a shared SET list. The WHERE text from whereCallback is
        /// appended as-is and must carry its own values, because only the SET values are placed in
        /// the parameter array.
        /// </summary>
        protected static List<SqlBuilderResult> BuildUpdateStatements<T>(List<T> instanceItems, string tableName, Func<T, string> whereCallback, HashSet<string> ignoreProperties = null)
        {
            var results = new List<SqlBuilderResult>();
            if (!instanceItems.Any())
            {
                return results;
            }

            var assignmentClauses = new StringBuilder();

            var properties = GetPropertiesForSQLite<T>().Where(x => ignoreProperties == null || !ignoreProperties.Contains(x.Name)).ToList();

            foreach (var property in properties)
            {
                assignmentClauses.Append(property.Name + " = ?,");
            }

            // E.g. "UPDATE T SET A = ?,B = ? WHERE ", ending in a space ready for the caller's
            // condition.
            var sqlStatementPrefix = string.Format(CultureInfo.InvariantCulture, "UPDATE {0} SET {1} WHERE ", tableName, assignmentClauses.ToString().TrimEnd(','));
            foreach (var instance in instanceItems)
            {
                var i = 0;
                var sqlParameters = new object[properties.Count];

                foreach (var property in properties)
                {
                    sqlParameters[i] = GetPropertyValue(instance, property, true);
                    i++;
                }

                var result = sqlStatementPrefix + whereCallback(instance);
                results.Add(new SqlBuilderResult(result, sqlParameters));
            }
            return results;
        }

        /// <summary>
        /// Later calls with the same type and flag reuse the first stored list instead of
        /// reflecting again.
        /// </summary>
        protected static List<PropertyInfo> GetPropertiesForSQLite<T>(bool excludeIgnoredProperties = true)
        {
            var type = typeof(T);
            
            if (ReadPropertyCache(type, excludeIgnoredProperties, out var properties))
            {
                return properties;
            }

            properties = new List<PropertyInfo>();

            // The order returned here fixes the column and parameter order of every statement
            // built from this list.
            foreach (var property in ReflectionTools.GetProperties(type))
            {
                var include = true;

                if (excludeIgnoredProperties)
                {
                    // The test compares exact types, so only IgnoreAttribute itself excludes a
                    // property, not a subclass of it.
                    if (property.GetCustomAttributes().Any(x => x.GetType() == typeof(SQLite.IgnoreAttribute)))
                    {
                        include = false;
                    }
                }

                if (include)
                {
                    properties.Add(property);
                }
            }

            // If another thread stored this key first, its list is kept and this freshly built one
            // is returned without being stored.
            WritePropertyCache(type, excludeIgnoredProperties, properties);
            
            return properties;
        }

        /// <summary>
        /// Returns true with the cached list when the key exists; the lock is released before
        /// either return.
        /// </summary>
        private static bool ReadPropertyCache(Type type, bool excludeIgnoredProperties, out List<PropertyInfo> properties)
        {
            properties = null;

            lock (_reflectionLock)
            {
                var key = type.Name + "_" + excludeIgnoredProperties.ToString();
                if (_propertyCache.ContainsKey(key))
                {
                    properties = _propertyCache[key];
                    return true;
                }
            }

            return false;
        }

        private static void WritePropertyCache(Type type, bool excludeIgnoredProperties, List<PropertyInfo> properties)
        {
            lock (_reflectionLock)
            {
                var key = type.Name + "_" + excludeIgnoredProperties.ToString();
                // The ContainsKey test keeps Add from throwing when two threads built a list for
                // the same key between read and write.
                if (_propertyCache.ContainsKey(key) == false)
                {
                    _propertyCache.Add(key, properties);
                }
            }
        }
    }

    
}
