// Stand-in for the Android device (host example): runs the app from its Application to its first screen, then reads a
// user's actions from standard input, one a line, and prints what the screen shows after each.
using System;
using System.IO;
using Android.App;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: AndroidHost <data folder>");
                return 2;
            }

            Directory.CreateDirectory(args[0]);
            HostDevice.LogWriter = TextWriter.Synchronized(new StreamWriter(Path.Combine(args[0], "logcat.txt"), true) { AutoFlush = true });
            try
            {
                var host = new Host(args[0]);
                Console.WriteLine(host.Screen());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                        continue;
                    Console.WriteLine("> " + line.Trim());
                    Console.WriteLine(host.Do(line));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The app stopped: " + e);
                return 1;
            }

            return 0;
        }
    }
}
