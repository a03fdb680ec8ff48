/*
 * Reports connectivity as one of three states; CanConnectAsync runs within an operation context,
 * and its flag for showing state messages defaults to true.
 */
using VelnoVel.Mobile.Core;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Common
{
    /// <summary>
    /// NoConnectivity is 0, so an unset NetworkState reads as no connectivity.
    /// </summary>
    public enum NetworkState
    {
        NoConnectivity,
        ServerNotAvailable,
        Connected
    }

    public interface INetworkUtilities
    {
        Task<NetworkState> CanConnectAsync(IOperationContext<WorkManagerContext> operation, bool showNetworkStateMessages = true);
    }
}
