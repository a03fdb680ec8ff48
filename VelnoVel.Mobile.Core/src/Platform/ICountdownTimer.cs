/*
 * Disposable countdown set up by Initialise with a timeout in milliseconds and an expiry action,
 * with Reset as its other control.
 */
using System;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface ICountdownTimer: IDisposable
    {
        void Initialise(double timeoutInMilliseconds, Action onExpireAction);
        void Reset();
    }
}
