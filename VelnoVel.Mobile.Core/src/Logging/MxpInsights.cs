namespace VelnoVel.Mobile.Core.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Crash and usage reporting over the platform given to Start. What the platform's configuration switches on is
    /// written to the app log: crash reports (with the platform's crash log) when CrashReporting is set, tracked events
    /// while event tracking is on, which it is from Start when TrackEvents is set.
    /// </summary>
    public class MxpInsights : IMxpInsights
    {
        private IMxpInsightsPlatform _platform;
        private bool _trackEvents;

        public string IdentityKey { get; private set; }

        public void Start(IMxpInsightsPlatform platform)
        {
            _platform = platform ?? throw new ArgumentNullException(nameof(platform));
            _trackEvents = Enabled(InsightsConfig.TrackEvents);
        }

        public void Identify(string uniqueId)
        {
            IdentityKey = uniqueId;
        }

        public void HandleCrash(Exception ex, IDictionary<string, string> data = null)
        {
            if (!Enabled(InsightsConfig.CrashReporting))
            {
                return;
            }

            Mxp.Logger.Fatal(ex, "Insights: crash [Identity={0}{1}]{2}{3}", IdentityKey, Describe(data), Environment.NewLine, _platform.GenerateCrashLog());
        }

        public Task<bool> ToggleEventTracking(bool on)
        {
            _trackEvents = on && Enabled(InsightsConfig.TrackEvents);
            return Task.FromResult(_trackEvents);
        }

        public Task Track(string @event, IDictionary<string, string> data = null)
        {
            if (_trackEvents)
            {
                Mxp.Logger.Info("Insights: event {0} [Identity={1}{2}]", @event, IdentityKey, Describe(data));
            }
            return Task.CompletedTask;
        }

        private bool Enabled(InsightsConfig feature)
        {
            return _platform != null && _platform.ApiKey != null && (_platform.Config & feature) == feature;
        }

        private static string Describe(IDictionary<string, string> data)
        {
            return data == null ? string.Empty : string.Concat(data.Select(pair => ", " + pair.Key + "=" + pair.Value));
        }
    }
}
