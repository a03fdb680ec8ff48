/*
 * Puts System.Threading.Timer and Stopwatch behind the portable timer interfaces; TimerFactory is
 * where the concrete types are picked. PortableTimer keeps its times, so Start can be called again
 * and replaces any running timer. CountdownTimer is a one-shot timer that is remade on each Reset,
 * which pushes its expiry back. Callbacks run on thread-pool threads, so UI work in them needs
 * dispatching.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace VelnoVel.Mobile.Core.Platform
{
    /// <summary>
    /// Timers over System.Threading.Timer; callbacks run on a pool thread.
    /// </summary>
    public class TimerFactory : ITimerFactory
    {
        public IPortableTimer CreateTimer(TimeSpan dueTime, TimeSpan period) => new PortableTimer(dueTime, period);

        /// <summary>
        /// The first tick comes after one interval, then one every interval.
        /// </summary>
        public IPortableTimer CreatePollingTimer(TimeSpan interval) => new PortableTimer(interval, interval);

        public IPortableStopWatch CreateStopWatch() => new PortableStopWatch();

        public ICountdownTimer CreateCountdownTimer() => new CountdownTimer();
    }

    public class PortableTimer : IPortableTimer
    {
        /// <summary>
        /// The latest due time and period, used by the next Start.
        /// </summary>
        private TimeSpan _dueTime;
        private TimeSpan _period;
        private Timer _timer;

        public PortableTimer(TimeSpan dueTime, TimeSpan period)
        {
            _dueTime = dueTime;
            _period = period;
        }

        public void Start(Action callback)
        {
            // Cancelling first keeps a second Start from leaving the old timer firing alongside
            // the new one.
            Cancel();
            _timer = new Timer(_ => callback(), null, _dueTime, _period);
        }

        public void Change(TimeSpan dueTime, TimeSpan period)
        {
            _dueTime = dueTime;
            _period = period;
            // On a timer not yet started, only the stored values change, for the next Start.
            _timer?.Change(dueTime, period);
        }

        public void Cancel()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void Dispose() => Cancel();
    }

    public class PortableStopWatch : IPortableStopWatch
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;

        public void Stop() => _stopwatch.Stop();

        public void Restart() => _stopwatch.Restart();

        public void Start() => _stopwatch.Start();
    }

    /// <summary>
    /// Runs the action once the timeout passes without a Reset; Reset starts the wait again.
    /// </summary>
    public class CountdownTimer : ICountdownTimer
    {
        private Timer _timer;
        private double _timeout;
        private Action _onExpire;

        public void Initialise(double timeoutInMilliseconds, Action onExpireAction)
        {
            _timeout = timeoutInMilliseconds;
            _onExpire = onExpireAction;
            Reset();
        }

        public void Reset()
        {
            _timer?.Dispose();
            // A Reset before Initialise has a zero timeout and no action, so it fires at once and
            // does nothing. The infinite period makes it fire once. Example: Initialise(500)
            // followed by a Reset at 300 ms moves expiry to 800 ms.
            _timer = new Timer(_ => _onExpire?.Invoke(), null, TimeSpan.FromMilliseconds(_timeout), Timeout.InfiniteTimeSpan);
        }

        public void Dispose()
        {
            // Stops any pending expiry; a later Reset starts a new timer.
            _timer?.Dispose();
            _timer = null;
        }
    }
}
