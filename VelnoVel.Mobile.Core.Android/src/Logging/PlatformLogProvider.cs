/*
 * Provides one process-wide log provider whose GetLogger always returns the same PlatformLogger,
 * built with the settings from the first GetInstance call.
 */
using VelnoVel.Core.Logging;

namespace VelnoVel.Mobile.Core.Logging
{

    /// <summary>
    /// Android MxpLogProvider
    /// </summary>
    public sealed class PlatformLogProvider : MxpLogProvider
    {
        /// <summary>
        /// The one and only instance of the PlatformLogProvider.
        /// </summary>
        private static volatile PlatformLogProvider _instance;

        /// <summary>
        /// Lock object that guards the one-time creation of the instance.
        /// </summary>
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// Static, so it holds the logger of the single instance built by the constructor.
        /// </summary>
        private static ILogger _platformLogger;

        private PlatformLogProvider(string tag, LogLevel level, bool showLevel, bool showDateTime, string dateTimeFormat)
            : base(tag, level, showDateTime, showLevel, dateTimeFormat)
        {
            _platformLogger = new PlatformLogger(this.Tag, this.Level, this.ShowLevel, this.ShowDateTime, this.DateTimeFormat);
        }

        /// <summary>
        /// Once the instance exists, the arguments of later calls are ignored.
        /// </summary>
        public static PlatformLogProvider GetInstance(string tag, LogLevel level = LogLevel.Info, bool showLevel = false, bool showDateTime = true, string dateTimeFormat = null)
        {
            // The check outside the lock skips locking after creation; the second check inside
            // stops two racing threads from both creating an instance, and volatile makes the
            // stored reference visible to them.
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new PlatformLogProvider(tag, level, showLevel, showDateTime, dateTimeFormat);
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Gets the specified named logger.
        /// </summary>
        /// <param name="name">Name of the logger.</param>
        /// <returns>The logger reference.</returns>
        public override ILogger GetLogger(string name)
        {
            // The name is ignored; all callers share one logger.
            return _platformLogger;
        }
    }
}
