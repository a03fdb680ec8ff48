/*
 * Gives loggers one abstract Log entry point and builds everything else on it. The Is...Enabled
 * properties ask IsLogLevelEnabled. Each level's five overloads wrap the message in a lambda and
 * pass level, message, exception and format arguments to Log. Subclasses supply Log and may
 * override IsLogLevelEnabled, as the provider-backed logger in LogProvider does. RunTimeLogLevel
 * is static, so setting it moves the threshold of every logger that keeps the base
 * IsLogLevelEnabled at once.
 */
using System;

namespace VelnoVel.Core.Logging
{
    /// <summary>
    /// Base of the loggers: every convenience method goes through Log. A level is enabled when it
    /// is at or above RunTimeLogLevel, or the logger's own Level while no run-time level is set.
    /// </summary>
    public abstract class LoggerBase : ILogger
    {
        /// <summary>
        /// The level given here only decides while RunTimeLogLevel is null. The protected setter
        /// lets a subclass change it later.
        /// </summary>
        protected LoggerBase(LogLevel level)
        {
            Level = level;
        }

        /// <summary>
        /// Process-wide level chosen at run time (from the app's settings); overrides each logger's Level.
        /// </summary>
        public static LogLevel? RunTimeLogLevel { get; set; }

        public LogLevel Level { get; protected set; }

        public abstract bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);

        /// <summary>
        /// Virtual, so an override can ignore both levels. LogProvider's logger does this and asks
        /// the current provider's logger instead.
        /// </summary>
        public virtual bool IsLogLevelEnabled(LogLevel logLevel)
        {
            // The compare uses the enum's underlying values and is inclusive. With Level Trace and
            // no run-time level, Trace itself passes. Setting RunTimeLogLevel back to null returns
            // each logger to its own Level.
            return logLevel >= (RunTimeLogLevel ?? Level);
        }

        /// <summary>
        /// Each property fixes one level and gives the same answer as calling IsLogLevelEnabled
        /// with it. Overriding that method changes all six.
        /// </summary>
        public bool IsDebugEnabled => IsLogLevelEnabled(LogLevel.Debug);
        public bool IsErrorEnabled => IsLogLevelEnabled(LogLevel.Error);
        public bool IsFatalEnabled => IsLogLevelEnabled(LogLevel.Fatal);
        public bool IsInfoEnabled => IsLogLevelEnabled(LogLevel.Info);
        public bool IsTraceEnabled => IsLogLevelEnabled(LogLevel.Trace);
        public bool IsWarnEnabled => IsLogLevelEnabled(LogLevel.Warn);

        /// <summary>
        /// None of these overloads checks the level. Whether a disabled level is dropped rests with
        /// the Log override. Log's bool result is discarded here.
        /// </summary>
        public void Debug(Func<string> messageFunc) => Log(LogLevel.Debug, messageFunc);
        /// <summary>
        /// Capturing the string in a closure lets it go through Log's Func parameter. The text is
        /// only read if Log invokes it.
        /// </summary>
        public void Debug(string message) => Log(LogLevel.Debug, () => message);
        /// <summary>
        /// The exception slot is null here. args become Log's formatParameters, and applying them
        /// is up to the Log override.
        /// </summary>
        public void Debug(string message, params object[] args) => Log(LogLevel.Debug, () => message, null, args);
        public void Debug(Exception exception, string message) => Log(LogLevel.Debug, () => message, exception);
        public void Debug(Exception exception, string message, params object[] formatParams) => Log(LogLevel.Debug, () => message, exception, formatParams);

        public void Error(Func<string> messageFunc) => Log(LogLevel.Error, messageFunc);
        public void Error(string message) => Log(LogLevel.Error, () => message);
        public void Error(string message, params object[] args) => Log(LogLevel.Error, () => message, null, args);
        public void Error(Exception exception, string message) => Log(LogLevel.Error, () => message, exception);
        public void Error(Exception exception, string message, params object[] formatParams) => Log(LogLevel.Error, () => message, exception, formatParams);

        public void Fatal(Func<string> messageFunc) => Log(LogLevel.Fatal, messageFunc);
        public void Fatal(string message) => Log(LogLevel.Fatal, () => message);
        public void Fatal(string message, params object[] args) => Log(LogLevel.Fatal, () => message, null, args);
        public void Fatal(Exception exception, string message) => Log(LogLevel.Fatal, () => message, exception);
        public void Fatal(Exception exception, string message, params object[] formatParams) => Log(LogLevel.Fatal, () => message, exception, formatParams);

        public void Info(Func<string> messageFunc) => Log(LogLevel.Info, messageFunc);
        public void Info(string message) => Log(LogLevel.Info, () => message);
        public void Info(string message, params object[] args) => Log(LogLevel.Info, () => message, null, args);
        public void Info(Exception exception, string message) => Log(LogLevel.Info, () => message, exception);
        public void Info(Exception exception, string message, params object[] formatParams) => Log(LogLevel.Info, () => message, exception, formatParams);

        public void Trace(Func<string> messageFunc) => Log(LogLevel.Trace, messageFunc);
        public void Trace(string message) => Log(LogLevel.Trace, () => message);
        public void Trace(string message, params object[] args) => Log(LogLevel.Trace, () => message, null, args);
        public void Trace(Exception exception, string message) => Log(LogLevel.Trace, () => message, exception);
        public void Trace(Exception exception, string message, params object[] formatParams) => Log(LogLevel.Trace, () => message, exception, formatParams);

        public void Warn(Func<string> messageFunc) => Log(LogLevel.Warn, messageFunc);
        public void Warn(string message) => Log(LogLevel.Warn, () => message);
        public void Warn(string message, params object[] args) => Log(LogLevel.Warn, () => message, null, args);
        public void Warn(Exception exception, string message) => Log(LogLevel.Warn, () => message, exception);
        public void Warn(Exception exception, string message, params object[] formatParams) => Log(LogLevel.Warn, () => message, exception, formatParams);
    }
}
