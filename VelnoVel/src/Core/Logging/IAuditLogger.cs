/*
 * An ILogger that also exposes one running count for each of the six LogLevel values, plus a
 * ResetCounts method.
 */
namespace VelnoVel.Core.Logging
{
    #region Auxiliary Interfaces

    public interface IAuditLogger : ILogger
    {
        long DebugCount { get; }

        long ErrorCount { get; }

        long FatalCount { get; }

        long InfoCount { get; }

        long TraceCount { get; }

        long WarnCount { get; }

        void ResetCounts();
    }

    #endregion
}
