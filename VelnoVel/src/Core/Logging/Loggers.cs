namespace VelnoVel.Core.Logging
{
    /// <summary>
    /// Levels run from least to most severe, so ordinal comparisons work as threshold checks.
    /// </summary>
    public enum LogLevel
    {
        Trace,

        Debug,

        Info,

        Warn,

        Error,

        Fatal
    }

    /// <summary>
    /// Logging Frameworks handled - add more when needed.
    /// </summary>
    public enum Loggers
    {
        Log4Net,
        Serilog,
        NLog,
        Console,
        NoOp
    }
}
