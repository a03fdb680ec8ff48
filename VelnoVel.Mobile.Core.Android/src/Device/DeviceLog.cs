/*
 * Dumps the current system log into logcat.txt under the given directory and hands it back as a
 * platform IFile, finishing the copy synchronously before the file lookup starts.
 */
using Android.OS;
using Android.Runtime;
using Java.IO;
using Java.Lang;
using static Android.Util.Log;
using VelnoVel.Mobile.Core.Platform;
using static VelnoVel.Mobile.Core.Mxp;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Core.Device
{
    public class DeviceLog : DeviceLogBase
    {
        public override Task<IFile> CaptureToFileAsync(string path)
        {
            return Mxp.Platform.FileSystem.GetFileFromPathAsync(ExtractDeviceLogToFile(path).AbsolutePath, new CancellationToken());
        }

        private static File ExtractDeviceLogToFile(string path)
        {
            var outFile = new File(path, "logcat.txt");

            try
            {
                // -d dumps the existing buffer and exits instead of streaming, so the read loop
                // ends; -v time stamps each line.
                var commandList = "logcat -d -v time";
                var inputStreamReader = new InputStreamReader(Runtime.GetRuntime().Exec(commandList).InputStream);

                var fileWriter = new FileWriter(outFile);
                char[] buffer = new char[10000];
                do
                {
                    int n = inputStreamReader.Read(buffer, 0, buffer.Length);
                    // Read returns -1 at the end of the process output, which stops the chunked
                    // copy.
                    if (n == -1)
                        break;
                    fileWriter.Write(buffer, 0, n);
                } while (true);
                inputStreamReader.Close();
                fileWriter.Close();
            }
            catch (IOException e)
            {
                e.PrintStackTrace();
            }
            // After a caught IOException the same File is still returned, so it may be missing or
            // partial.
            return outFile;
        }
    }
}
