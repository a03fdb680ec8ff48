/*
 * Tracks device connectivity and tests whether a host answers an HTTP ping. Start subscribes to
 * the platform network device's ConnectivityStateChanged event and starts its notifier. Each event
 * then flows through the Connectivity setter, which publishes a ConnectivityChangedEvent only when
 * the value differs. Stop reverses the subscription and resets the state to NotConnected without
 * publishing. IsHostReachableAsync refreshes Connectivity from the device and, if connected,
 * retries a GET on the configured ping route under a Polly wait-and-retry policy.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Plugins.Network.Resources;
using Polly;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Plugins.Network
{
    public class NetworkMonitor : INetworkMonitor
    {
        /// <summary>
        /// The stop synchronize root
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        ///   Indicates the last Connectivity Service Event
        /// </summary>
        private ConnectivityState _connectivity;

        /// <summary>
        /// All three dependencies are required. State starts at NotConnected, so the first
        /// connected reading publishes an event.
        /// </summary>
        public NetworkMonitor(IMvxMessenger messenger, IPlatformServices platform, INetworkPluginConfiguration config)
        {
            Check.ArgumentNotNull(messenger, "messenger");
            Check.ArgumentNotNull(platform, "platform");
            Check.ArgumentNotNull(config, "config");

            Messenger = messenger;
            Platform = platform;
            Config = config;
            _connectivity = ConnectivityState.NotConnected;
        }

		/// <summary>
		/// Gets or sets the connectivity.
		/// </summary>
		/// <value>
		/// The connectivity.
		/// </value>
		public ConnectivityState Connectivity 
        {
			get 
            {
				return _connectivity;
			}
            private set
            {
                // Repeated identical states are suppressed, so subscribers see only real
                // transitions.
                if (_connectivity != value)
                {
                    _connectivity = value;
                    this.Messenger.Publish(new ConnectivityChangedEvent(this, _connectivity));
                }
            }
		}

        /// <summary>
        /// Determines whether [is host reachable asynchronous] [the specified host URL].
        /// </summary>
        /// <param name="hostUrl">The host URL.</param>
        /// <returns></returns>
        public async Task<bool> IsHostReachableAsync(Uri hostUrl, RetrySettings retrySettings = null)
        {
            bool reachable;
            // PingHostAsync substitutes Config.RetrySettings when retrySettings is null.
            reachable = await PingHostAsync(hostUrl, retrySettings);
            return reachable;
        }

        #region INetworkMonitor Implementation

        /// <summary>
        /// Starts this NetworkMonitor
        /// </summary>
        public void Start()
        {
            // Locks so that Start and Stop cannot interleave their subscription and notifier
            // calls.
            lock (_syncRoot)
            {
                Logger.Info("NetworkMonitor: Starting...");
                this.Platform.NetworkDevice().ConnectivityStateChanged += ConnectivityService_ConnectivityStateChanged;
                this.Platform.NetworkDevice().StartNotifier();
            }
        }

        /// <summary>
        /// Stops this NetworkMonitor
        /// </summary>
        public void Stop()
        {
            lock (_syncRoot)
            {
                Logger.Info("NetworkMonitor: Stopping...");
                this.Platform.NetworkDevice().ConnectivityStateChanged -= ConnectivityService_ConnectivityStateChanged;
                this.Platform.NetworkDevice().StopNotifier();
                // Writes the field directly, bypassing the setter, so no event is published. A
                // later connected reading will therefore publish again.
                _connectivity = ConnectivityState.NotConnected;
            }
        }

        #endregion

        #region Public Properties

        public IMvxMessenger Messenger { get; }

        public IPlatformServices Platform { get; }

        public INetworkPluginConfiguration Config { get; }


        #endregion

        #region Private Methods

	    /// <summary>
		/// Pings the host asynchronous.
		/// </summary>
		/// <param name="hostUrl">The host URL.</param>
		/// <returns></returns>
	    private async Task<bool> PingHostAsync(Uri hostUrl, RetrySettings retrySettings)
	    {
	        var attempt = 0;
	        var reachable = false;

	        // This log line shows the state from before the refresh on the next line.
	        Logger.Info("NetworkMonitor: Pinging host [Device={0}, Host={1}]", this.Connectivity, hostUrl.ToString());
            // Goes through the setter, so a state change detected here publishes a
            // ConnectivityChangedEvent.
            Connectivity = Platform.NetworkDevice().GetNetworkStatus();
	        if (Connectivity != ConnectivityState.NotConnected)
	        {
                if (retrySettings == null)
                {
                    retrySettings = Config.RetrySettings;
                }

	            try
	            {
                    // Every exception is retried, because the predicate always returns true, with
                    // a wait taken from each PingDelays entry in turn. That allows one attempt
                    // plus one per delay; the default three delays give up to four attempts. The
                    // predicate reads attempt through the closure, so it logs the
                    // already-incremented, 1-based number.
                    reachable = await Policy.Handle<Exception>(exception => LogFailedPingAttempt(exception, hostUrl, attempt))
                        .WaitAndRetryAsync(retrySettings.PingDelays)
        	            .ExecuteAsync(async () =>
        	            {
                            TimeSpan timeout = retrySettings.PingTimeout;
                            // The per-attempt timeout follows the delay list rather than
                            // PingTimeout whenever the list has entries. Default trace: attempts
                            // 0, 1 and 2 use 3s, 5s and 8s, and attempt 3 falls back to the last
                            // entry, 8s. With an empty list, as in NoRetry, PingTimeout applies,
                            // 30s for that setting.
                            var delays = (retrySettings.PingDelays == null) ? new System.Collections.Generic.List<TimeSpan>() : retrySettings.PingDelays.ToList();
                            if (delays.Count > 0)
                            {
                                timeout = (attempt < delays.Count) ? delays[attempt] : delays.LastOrDefault();
                            }

            	            attempt++;
            	            Logger.Info("NetworkMonitor: Pinging {0} [Attempt: {1}] [Timout: {2}] [Time: {3}] - Start", hostUrl.ToString(), attempt, timeout.ToString("g"), DateTime.Now.ToString("T"));
                            // A new client is created for each attempt, so that attempt's timeout
                            // can be set. The relative ping route resolves against the host as
                            // BaseAddress.
                            using (var client = new HttpClient() { BaseAddress = hostUrl, Timeout = timeout })
                			{
                                var response = await client.GetAsync(Config.PingApiRoute);
                                Logger.Info("NetworkMonitor: Pinging {0} [Attempt: {1}] [Timout: {2}] [Time: {3}] - Completed", hostUrl.ToString(), attempt, timeout.ToString("g"), DateTime.Now.ToString("T"));
                                // A non-success status is returned as false without retrying,
                                // since only exceptions trigger the policy.
                                return response.IsSuccessStatusCode;
                            }
        	            });
	            }
	            catch (Exception )
	            {
	                // Reached once the retries are exhausted; reachable keeps its initial false.
	                Logger.Error("NetworkMonitor: Pinging {0} attempted {1} times - Failed", hostUrl.ToString(), attempt);
	            }
	        }
	        else
	        {
	            // No request is made when the device reports no network; the result is false.
	            Logger.Error("NetworkMonitor: Device Wifi and Cellular not available");
	        }

	        return reachable;
	    }

        private bool LogFailedPingAttempt(Exception exception, Uri hostUrl, int attempt)
        {
            Logger.Info(exception, "NetworkMonitor: Pinging {0} [Attempt: {1}] [Time: {2}] - Failed", hostUrl.ToString(), attempt, DateTime.Now.ToString("T"));
            // Returning true tells the policy to handle this exception and retry.
            return true;
        }

        #endregion


        #region Private EventHandlers

		/// <summary>
		/// Handles the ConnectivityStateChanged event of the ConnectivityService control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ConnectivityStateChangedEventArgs"/> instance containing the event data.</param>
		private void ConnectivityService_ConnectivityStateChanged(object sender, ConnectivityStateChangedEventArgs e)
	    {
            // Routes through the setter, so duplicate device events publish nothing.
            Connectivity = e.ConnectivityState;
	    }

		#endregion
    }
}
