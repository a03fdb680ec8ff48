using System;
using VelnoVel.Core.Logging;

namespace VelnoVel.Mobile.Core.Logging
{
    /// <summary>
    /// Base of the platform log providers: the tag, level and output options its loggers are made with. Nested and
    /// mapped contexts are not kept.
    /// </summary>
    public abstract class MxpLogProvider : ILogProvider
    {
        protected MxpLogProvider(string tag, LogLevel level, bool showDateTime, bool showLevel, string dateTimeFormat)
        {
            Tag = tag;
            Level = level;
            ShowDateTime = showDateTime;
            ShowLevel = showLevel;
            DateTimeFormat = dateTimeFormat;
        }

        public string Tag { get; }

        public LogLevel Level { get; }

        public bool ShowDateTime { get; }

        public bool ShowLevel { get; }

        public string DateTimeFormat { get; }

        public abstract ILogger GetLogger(string name);

        public IDisposable OpenNestedContext(string message) => new DisposableAction(() => { });

        public IDisposable OpenMappedContext(string key, string value) => new DisposableAction(() => { });
    }
}
