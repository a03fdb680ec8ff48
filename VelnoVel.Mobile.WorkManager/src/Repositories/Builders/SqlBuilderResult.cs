using VelnoVel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace VelnoVel.Mobile.WorkManager.Repositories.Builders
{
    /// <summary>
    /// Represents a built sql statement and the paramters that it uses.
    /// </summary>
    public class SqlBuilderResult
    {
        /// <summary>
        /// A null parameters array is tolerated; the getter replaces it with an empty array.
        /// </summary>
        public SqlBuilderResult(string statement, params object[] parameters)
        {
            Statement = statement;
            Parameters = parameters;
        }

        private object[] _parameters;
        public object[] Parameters
        {
            get
            {
                if (_parameters == null)
                {
                    _parameters = new object[] { };
                }
                return _parameters;
            }
            set { _parameters = value; }
        }

        public string Statement { get; set; }

        /// <summary>
        /// Takes the current statement and its arguments and renders
        /// a new parameterless query that can be used externally
        /// </summary>
        /// <returns></returns>
        public string AsParameterlessQuery()
        {
            // Only INSERT statements are supported; the statement must contain "VALUES" or Remove
            // receives -1 and throws.
            Check.Assert(!string.IsNullOrEmpty(Statement), () => "Statement must not be empty");

            // no parameters, no manipulation necessary
            if (Parameters == null || Parameters.Length == 0)
            {
                return Statement;
            }

            // we're only going to handle INSERT queries; all others are too complex to support
            var statementOnly = Statement.Remove(Statement.IndexOf("VALUES", StringComparison.Ordinal));

            var valuesClause = new StringBuilder();
            foreach (var parameter in Parameters)
            {
                // Strings are quoted with doubled single quotes, e.g. O'Neil becomes 'O''Neil'.
                // Null becomes NULL, dates become ticks as the connection stores them, and other values use their invariant-culture string form.
                valuesClause.Append(parameter != null ? parameter is string text ? $"'{text.Replace("'", "''")}'" : Convert.ToString(parameter is DateTime date ? date.Ticks : parameter is DateTimeOffset offset ? offset.UtcTicks : parameter, CultureInfo.InvariantCulture) : "NULL");
                valuesClause.Append(", ");
            }

            // Drops the final ", " separator; at least one parameter exists here.
            valuesClause.Length -= 2;

            var newStatement = $"{statementOnly} VALUES ({valuesClause.ToString()})";

            return newStatement;
        }
    }
}
