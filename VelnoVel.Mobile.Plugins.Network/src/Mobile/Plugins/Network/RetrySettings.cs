using System;
using System.Collections.Generic;

namespace VelnoVel.Mobile.Plugins.Network
{
    public class RetrySettings
    {
        public RetrySettings()
        {
        }

        /// <summary>
        /// An empty delay list means a single try limited by pingTimeout.
        /// </summary>
        public RetrySettings(TimeSpan pingTimeout, IEnumerable<TimeSpan> pingDelays)
        {
			PingDelays = pingDelays;
			PingTimeout = pingTimeout;
        }

        ///<summary>
        ///   Gets or sets the ping delays.
        ///</summary>
        public IEnumerable<TimeSpan> PingDelays
        {
            get;
            set;
        }

        ///<summary>
        ///   Gets or sets the Ping timeout.
        ///</summary>
        public TimeSpan PingTimeout
        {
            get;
            set;
        }

        ///<summary>
        ///   Default Retry Piolicy.
        ///</summary>
        public static RetrySettings Default()
        {
            var retySetting = new RetrySettings();
            // Three retries. Each delay is also used as the timeout of the matching try.
            retySetting.PingDelays = new TimeSpan[] {
				TimeSpan.FromSeconds(3),
				TimeSpan.FromSeconds(5),
				TimeSpan.FromSeconds(8),
			};
            retySetting.PingTimeout = TimeSpan.FromSeconds(5.0);
            return retySetting;
        }

        ///<summary>
        ///   No Retry Piolicy.
        ///</summary>
        public static RetrySettings NoRetry()
        {
            // No delays, so one try, with 30 seconds allowed because there is no retry.
            return new RetrySettings(pingTimeout: TimeSpan.FromSeconds(30.0), pingDelays: new TimeSpan[] { });
        }
    }
}
