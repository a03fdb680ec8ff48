// Stands in for MvvmCross 6: MvvmCross.Logging (IMvxLog, IMvxLogProvider and the internal MvxLog.Instance the stub logs through).
using System;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public interface IMvxLog
    {
        bool IsLogLevelEnabled(MvxLogLevel logLevel);

        /// <summary>
        /// Returns false when the level is not enabled and nothing was written.
        /// </summary>
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(string name);
    }

    /// <summary>
    /// The log the framework itself writes to; the host sets Instance (it has no public setter).
    /// </summary>
    public static class MvxLog
    {
        internal static IMvxLog Instance { get; set; }

        internal static void Write(MvxLogLevel level, Exception exception, string format, params object[] args)
        {
            Instance?.Log(level, () => format, exception, args);
        }
    }
}
