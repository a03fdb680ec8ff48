/*
 * Logger that formats messages through the base class and writes them to logcat through
 * PlatformLog under its tag.
 */
using VelnoVel.Core.Logging;
using System;
using System.Text;

namespace VelnoVel.Mobile.Core.Logging
{

    public sealed class PlatformLogger : MxpLoggerBase
    {
        public PlatformLogger(string tag, LogLevel logLevel, bool showLevel, bool showDateTime, string dateTimeFormat)
           : base(tag, null, logLevel, showLevel, showDateTime, dateTimeFormat)
        {
        }

        public override bool Log(LogLevel logLevel,
           Func<string> messageFunc,
           Exception exception = null,
           params object[] formatParameters)
        {
            // A null messageFunc acts as a query: it reports whether the level is enabled without
            // writing anything.
            if (messageFunc == null)
            {
                return IsLogLevelEnabled(logLevel);
            }

            if (IsLogLevelEnabled(logLevel))
            {
                var sb = new StringBuilder();
                // messageFunc is invoked only for enabled levels, so costly messages are skipped
                // otherwise; formatting happens outside the lock.
                FormatOutput(sb, logLevel, messageFunc(), exception, formatParameters);
                // The lock is static, so writes from all PlatformLogger instances are serialized.
                lock (_syncRoot)
                {
                    // Any exception from writing is swallowed, and the method still returns true.
                    try
                    {
                        var message = sb.ToString();
                        this.PlatformLog(Tag, logLevel, message);
                    }
                    catch (Exception)
                    {
                    }
                }
                return true;
            }

            return false;
        }

        private static readonly object _syncRoot = new object();
    }
}
