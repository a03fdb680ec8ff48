/*
 * Bit flags for crash reporting, event tracking and auto-update, plus build presets; RTM is 1 | 2
 * = 3, so AutoUpdate is left off, and DEV turns everything off.
 */
using System;

namespace VelnoVel.Mobile.Core.Logging
{
    [Flags]
    public enum InsightsConfig
    {
        None = 0,
        CrashReporting = 1 << 0,
        TrackEvents = 1 << 1,
        AutoUpdate = 1 << 2,
        All = CrashReporting | TrackEvents | AutoUpdate,
        DEV = None,
        BETA = All,
        ALPHA = All,
        RTM = CrashReporting | TrackEvents
    }
}
