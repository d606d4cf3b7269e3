// Stand-in for the terminal's TBUtils.Log: Logger writes timestamped lines to the trace listeners and stderr.
using System;
using System.Diagnostics;

namespace TBUtils.Log
{
    public static class Logger
    {
        private static void Write(string level, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";
            Trace.WriteLine(line);
            Console.Error.WriteLine(line);
        }

        public static void Info(string message) => Write("INFO", message);

        public static void Warn(string message) => Write("WARN", message);

        public static void Error(string message) => Write("ERROR", message);

        public static void Error(string message, Exception ex) => Write("ERROR", message + " " + ex);

        public static void FatalError(string message) => Write("FATAL", message);
    }
}
