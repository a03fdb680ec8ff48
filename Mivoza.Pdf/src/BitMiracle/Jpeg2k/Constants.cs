/*
 * Internal enums for license key format versions and logging severity levels.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
    internal enum LicenseKeyFormat : byte
    {
        Version1 = 1,
        Version2 = 2
    }

    /// <summary>
    /// Values rise with severity, from Trace at 0 to Fatal at 5.
    /// </summary>
    internal enum LogLevel
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5
    }
}
