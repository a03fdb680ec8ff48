/*
 * Creates the timing objects: timers with a due time and period, polling timers with one interval,
 * stopwatches and countdown timers.
 */
using System;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface ITimerFactory
    {
        IPortableTimer CreateTimer(TimeSpan dueTime, TimeSpan period);
        IPortableTimer CreatePollingTimer(TimeSpan interval);
        IPortableStopWatch CreateStopWatch();
        ICountdownTimer CreateCountdownTimer();
    }
}
