namespace VelnoVel.Mobile.Core.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Analytics and crash reporting: Start binds a platform, Identify sets a unique ID, and Track
    /// and HandleCrash send events or exceptions with optional string data.
    /// </summary>
    public interface IMxpInsights
    {
        void Start(IMxpInsightsPlatform platform);
        void Identify(string uniqueId);
        void HandleCrash(Exception ex, IDictionary<string, string> data = null);
        Task<bool> ToggleEventTracking(bool on);
        Task Track(string @event, IDictionary<string, string> data = null);
    }
}
