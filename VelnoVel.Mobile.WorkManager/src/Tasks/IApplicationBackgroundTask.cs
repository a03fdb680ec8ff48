/*
 * Declares a background task started with a context, with or without a cancellation token, that
 * exposes a CurrentContext.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Tasks
{
    public interface IApplicationBackgroundTask<TContext>
    {
        TContext CurrentContext { get; }

        Task StartAsync(TContext context);
        Task StartAsync(TContext context, CancellationToken cancellationToken);
    }
}
