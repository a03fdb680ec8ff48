// Stand-in for Mono.Android (Android host): java.lang.Runtime.exec runs a program of this machine ("logcat" dumps the device's log buffer).
using System;
using System.Diagnostics;
using System.IO;

namespace Java.Lang
{
    public class Runtime : Object
    {
        private static readonly Runtime Instance = new Runtime();

        public static Runtime GetRuntime() => Instance;

        /// <summary>Runs the command; as in Java the line is split on white space.</summary>
        public Process Exec(string command) => Exec(command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));

        public Process Exec(string[] command)
        {
            // The device's logcat: a dump of its log buffer.
            if (command[0] == "logcat")
                lock (Android.Util.Log.Buffer)
                    return new Process(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Android.Util.Log.Buffer.ToString())));
            var info = new ProcessStartInfo(command[0]) { RedirectStandardOutput = true, UseShellExecute = false };
            for (var i = 1; i < command.Length; i++)
                info.ArgumentList.Add(command[i]);
            try
            {
                return new Process(System.Diagnostics.Process.Start(info));
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new IO.IOException(e.Message);
            }
        }
    }

    public class Process : Object
    {
        private readonly System.Diagnostics.Process _process;

        private readonly Stream _output;

        internal Process(System.Diagnostics.Process process)
        {
            _process = process;
        }

        internal Process(Stream output)
        {
            _output = output;
        }

        public Stream InputStream => _output ?? _process.StandardOutput.BaseStream;

        public int WaitFor()
        {
            _process?.WaitForExit();
            return _process?.ExitCode ?? 0;
        }
    }
}
