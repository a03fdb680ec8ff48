/*
 * Awaitable pause: Delay returns a Task for the given TimeSpan.
 */
using System;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Threading
{
    public interface IAsyncDelayer
    {
        Task Delay(TimeSpan duration);
    }
}
