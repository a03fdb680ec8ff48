namespace VelnoVel.Mobile.Core.Logging
{
    /// <summary>
    /// Platform used when no reporting key is configured: it has no key and switches nothing on.
    /// </summary>
    public class NullInsightsPlatform : IMxpInsightsPlatform
    {
        public string ApiKey => null;

        public InsightsConfig Config => InsightsConfig.None;

        public string GenerateCrashLog() => string.Empty;
    }
}
