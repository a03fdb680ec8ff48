/*
 * Runs actions on the UI thread; IsOnUIThread tells whether the caller is already there, and
 * actions can be passed to plain, Task-returning or Begin variants.
 */
using System;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Platform
{
    public interface IDispatchOnUIThread
    {
        bool IsOnUIThread { get; }
        void Invoke(Action action);
        Task InvokeAsync(Action action);
        void BeginInvoke(Action action);
    }
}
