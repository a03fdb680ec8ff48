using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Core
{
    /// <summary>
    /// Guard methods. Each throws when its condition fails and returns silently otherwise.
    /// </summary>
    public static class Check
    {
        public static void ArgumentNotNull(object argument, string argumentName = null)
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }

        public static void ArgumentNotNullOrEmptyString(string argument, string argumentName = null)
        {
            ArgumentNotNull(argument, argumentName);
            if (argument.Length == 0)
                throw new ArgumentException("Value cannot be empty.", argumentName);
        }

        public static void ArgumentNotNullOrEmptyCollection<T>(ICollection<T> argument, string argumentName = null)
        {
            ArgumentNotNull(argument, argumentName);
            if (argument.Count == 0)
                throw new ArgumentException("Collection cannot be empty.", argumentName);
        }

        public static void ArgumentNotNullOrEmpty<T>(IEnumerable<T> argument, string argumentName = null)
        {
            ArgumentNotNull(argument, argumentName);
            if (!argument.Any())
                throw new ArgumentException("Sequence cannot be empty.", argumentName);
        }

        /// <summary>
        /// Throws InvalidOperationException with the message when the condition is false.
        /// </summary>
        public static void Assert(bool condition, Func<string> message)
        {
            Assert<InvalidOperationException>(condition, message);
        }

        /// <summary>
        /// Throws TException built from its (string) constructor; the message is only built on failure.
        /// </summary>
        public static void Assert<TException>(bool condition, Func<string> message) where TException : Exception
        {
            if (!condition)
                throw (TException)Activator.CreateInstance(typeof(TException), message());
        }
    }
}
