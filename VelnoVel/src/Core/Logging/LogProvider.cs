using System;

namespace VelnoVel.Core.Logging
{
    /// <summary>
    /// Static access to the process's <see cref="ILogProvider"/>. Loggers handed out look the
    /// provider up on each call, so a logger taken before SetCurrentLogProvider (e.g. in a static
    /// field) writes once a provider is set, and writes nothing until then.
    /// </summary>
    public static class LogProvider
    {
        private static ILogProvider _currentLogProvider;

        public static void SetCurrentLogProvider(ILogProvider logProvider)
        {
            _currentLogProvider = logProvider;
        }

        public static ILogger GetLogger(Type type)
        {
            return GetLogger(type.FullName);
        }

        public static ILogger GetLogger(string name)
        {
            return new ProviderLogger(name);
        }

        private sealed class ProviderLogger : LoggerBase
        {
            private readonly string _name;

            public ProviderLogger(string name) : base(LogLevel.Trace)
            {
                _name = name;
            }

            private ILogger Current => _currentLogProvider?.GetLogger(_name);

            public override bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                var logger = Current;
                return logger != null && logger.Log(logLevel, messageFunc, exception, formatParameters);
            }

            public override bool IsLogLevelEnabled(LogLevel logLevel)
            {
                var logger = Current;
                return logger != null && logger.IsLogLevelEnabled(logLevel);
            }
        }
    }
}
