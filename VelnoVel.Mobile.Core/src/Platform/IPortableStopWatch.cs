/*
 * Stopwatch with Start, Stop and Restart, reporting elapsed time in milliseconds.
 */
namespace VelnoVel.Mobile.Core.Platform
{
    public interface IPortableStopWatch
    {
        long ElapsedMilliseconds { get; }
        void Stop();
        void Restart();
        void Start();
    }
}
