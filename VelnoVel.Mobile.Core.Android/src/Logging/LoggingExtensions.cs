/*
 * Android logging helpers: a trace call that tolerates a null logger, a writer that sends text to
 * logcat at a matching priority with the managed thread id prefixed, and a diagnostic that
 * measures a Bundle's parcelled size.
 */
using Android.OS;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using System.Globalization;
using System.Text;

namespace VelnoVel.Mobile.Core.Logging
{
    /// <summary>
    /// Android Logger helpers.
    /// </summary>
    public static class LoggingExtensions
    {
        public static void TraceDeviceStatus(
           this ILogger logger,
           string message)
        {
            // A null logger is ignored silently instead of throwing.
            if (logger != null)
            {
                logger.Trace(message);
            }
        }

        public static void PlatformLog(this ILogger logger, string tag, LogLevel level, string text)
        {
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // For thread 5 and text "ready" this yields "[5] ready".
            string newLine = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", threadId, text);
            // Trace maps to Verbose and Fatal shares Error; any level not listed writes nothing.
            if (level == LogLevel.Trace)
            {
                Android.Util.Log.Verbose(tag, newLine);
            }
            else if (level == LogLevel.Debug)
            {
                Android.Util.Log.Debug(tag, newLine);
            }
            else if (level == LogLevel.Info)
            {
                Android.Util.Log.Info(tag, newLine);
            }
            else if (level == LogLevel.Warn)
            {
                Android.Util.Log.Warn(tag, newLine);
            }
            else if (level == LogLevel.Error || level == LogLevel.Fatal)
            {
                Android.Util.Log.Error(tag, newLine);
            }
        }

        public static void LogBundleSize(this Bundle state, int thresholdInKBytes = 300)
        {
            var parcel = Parcel.Obtain();
            // Writing the bundle into a parcel measures the byte size it would have when
            // serialized.
            parcel.WriteValue(state);
            var size = parcel.Marshall();
            // Marshall has already produced the byte array, so the parcel can be returned to its
            // pool.
            parcel.Recycle();
            // Integer division truncates: 307,199 bytes gives 299K, which does not exceed the
            // default threshold of 300.
            var sizeInKBytes = size.Length / 1024;
            if (sizeInKBytes > thresholdInKBytes)
            {
                Logger.Warn($"Mxp: Bundle size={sizeInKBytes}K");
                var values = new StringBuilder();
                // Above the threshold every key and its value's string form are logged, to help
                // find the large entries.
                foreach (var key in state.KeySet())
                {
                    values.AppendLine($"{key}={state.Get(key)}");
                }
                Logger.Warn($"Mxp: Bundle contexts={values}");
            }
            else
            {
                Logger.Info($"Mxp: Bundle size={sizeInKBytes}K");
            }
        }
    }
}
