/*
 * Exposes insights settings, an API key and config, and produces crash logs on demand by
 * delegating to an AndroidCrashLogGenerator.
 */
namespace VelnoVel.Mobile.Core.Logging
{
    using Managed = VelnoVel.Core.Check;

    public class AndroidInsightsPlatform : IMxpInsightsPlatform
    {
        private readonly AndroidCrashLogGenerator _crashLog;
        
        public AndroidInsightsPlatform(
            string apiKey,
            InsightsConfig config,
            AndroidCrashLogGenerator crashLog)
        {
            // apiKey and crashLog must be non-null; config is not checked and may be null.
            Managed.ArgumentNotNull(apiKey);
            Managed.ArgumentNotNull(crashLog);
            ApiKey = apiKey;
            Config = config;
            _crashLog = crashLog;
        }

        public string ApiKey { get; }

        public InsightsConfig Config { get; }

        public string GenerateCrashLog()
        {
            return _crashLog.GetCrashLog();
        }
    }
}
