using System;
using System.Diagnostics;
using VelnoVel.Core.Logging;

namespace VelnoVel.Core
{
    /// <summary>
    /// Times the scope it is created for and logs the message with the elapsed milliseconds when
    /// disposed.
    /// </summary>
    public sealed class Measure : IDisposable
    {
        private static readonly ILogger _logger = LogProvider.GetLogger(typeof(Measure));

        private readonly string _message;
        private readonly LogLevel _logLevel;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public Measure(string message, LogLevel logLevel = LogLevel.Debug)
        {
            _message = message;
            _logLevel = logLevel;
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            var elapsed = _stopwatch.ElapsedMilliseconds;
            _logger.Log(_logLevel, () => _message + " took {0} ms", null, elapsed);
        }
    }
}
