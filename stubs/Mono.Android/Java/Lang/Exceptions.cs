// Stand-in for Mono.Android (Android host): java.lang throwables as .NET exceptions.
using System;

namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception inner) : base(message, inner)
        {
        }

        public void PrintStackTrace() => Console.Error.WriteLine(ToString());

        /// <summary>
        /// Any other exception becomes a plain Throwable with its message and the original as the
        /// inner exception, where Mono.Android wraps it in a JavaProxyThrowable.
        /// </summary>
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException()
        {
        }

        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException()
        {
        }

        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}
