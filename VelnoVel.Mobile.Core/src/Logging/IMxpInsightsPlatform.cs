namespace VelnoVel.Mobile.Core.Logging
{
    /// <summary>
    /// Platform side of insights: API key, configuration and a generated crash log.
    /// </summary>
    public interface IMxpInsightsPlatform
    {
        string ApiKey { get; }
        InsightsConfig Config { get; }

        string GenerateCrashLog();
    }
}
