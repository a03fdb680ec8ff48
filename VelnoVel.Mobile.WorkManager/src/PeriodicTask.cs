/*
 * Runs an action over and over, waiting the period before each call, until the token is cancelled.
 * A cancel during the wait surfaces as a TaskCanceledException from Task.Delay, and the token-free
 * overload only stops if the action throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager
{
    public static class PeriodicTask
    {
        public static async Task Run(Action action, TimeSpan period, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(period, cancellationToken);

                if (!cancellationToken.IsCancellationRequested)
                {
                    action.Invoke();
                }
            }
        }

        public static Task Run(Action action, TimeSpan period)
        {
            return Run(action, period, CancellationToken.None);
        }
    }
}
