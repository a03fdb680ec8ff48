/*
 * Disposable timer running the callback given to Start; Change sets due time and period.
 */
using System;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface IPortableTimer: IDisposable
    {
        void Start(Action callback);
        void Change(TimeSpan dueTime, TimeSpan period);
        void Cancel();
    }
}
