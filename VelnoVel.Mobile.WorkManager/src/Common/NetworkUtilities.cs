/*
 * Decides whether the app can reach its server before online work. It first checks the device's
 * network status, then asks the network monitor whether the operation's server URL is reachable.
 * The result is Connected, NoConnectivity or ServerNotAvailable. Each failure raises a toast
 * unless the caller passes false for showNetworkStateMessages.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Common
{  
    public class NetworkUtilities : INetworkUtilities
    {
        private readonly INotificationService _notificationService;

        public NetworkUtilities(INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        public async Task<NetworkState> CanConnectAsync(IOperationContext<WorkManagerContext> operation, bool showNetworkStateMessages = true) 
        {
            var connectivity = NetworkState.Connected;

            if (Mxp.Platform.NetworkDevice().GetNetworkStatus() == ConnectivityState.NotConnected) 
            {
                connectivity = NetworkState.NoConnectivity;
                if (showNetworkStateMessages)
                {
                    ShowToast(AppResources.NoNetworkConnectivity);
                }
            }
            else if (!await Mxp.Platform.NetworkMonitor().IsHostReachableAsync(new Uri(operation.Data.ServerUrl), new RetrySettings(TimeSpan.FromSeconds(10), new TimeSpan[] { })))
            {
                // Only the unreachable-server case is logged. ServerUrl must parse as an absolute
                // URI, because the Uri constructor above throws otherwise.
                Mxp.Logger.Error($"{GetType().Name}: Server {operation.Data.ServerUrl} could not be reached");
                connectivity = NetworkState.ServerNotAvailable;
                if (showNetworkStateMessages)
                {
                    ShowToast(AppResources.ServerCouldNotBeReached);
                }
            }

            return connectivity;
        }
        
        public void ShowToast(string message)
        {
            // The toast task is discarded without awaiting it, so the caller is not held up, and
            // any exception it raises is not observed here.
            _ = _notificationService.ShowToastAsync(new ToastNotification(message));
        }
    }

}
