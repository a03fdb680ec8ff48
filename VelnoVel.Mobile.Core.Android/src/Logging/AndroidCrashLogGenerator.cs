/*
 * Captures recent log output by running logcat as a child process and returning its text.
 */
namespace VelnoVel.Mobile.Core.Logging
{
    using Java.IO;
    using Java.Lang;

    public class AndroidCrashLogGenerator
    {
        public AndroidCrashLogGenerator(string appName)
        {
            AppName = appName;
        }

        private string AppName { get; }

        public string GetCrashLog()
        {
            // Returned unchanged, as an empty string, when reading the process output throws an
            // IOException.
            var clearString = "";
            try
            {
                // "-d" dumps the buffer and exits, so ReadLine eventually returns null; the filter
                // keeps the AppName tag at Debug and above and silences every other tag.
                var output =
                    new BufferedReader(
                        new InputStreamReader(
                            Runtime.GetRuntime().Exec(new[] { "logcat", "-d", AppName + ":D", "*:S" }).InputStream));

                var errors = new System.Text.StringBuilder();
                string line;
                while ((line = output.ReadLine()) != null) errors.AppendLine(line);
                output.Close();
                clearString = errors.ToString();
            }
            catch (IOException)
            {
            }

            return clearString;
        }
    }
}
