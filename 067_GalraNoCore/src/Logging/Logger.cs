/*
 * Appends timestamped, levelled lines to Logs/GalraNo.log under the application's base directory.
 * Every public method funnels into Write.
 */
using System;
using System.Globalization;
using System.IO;

namespace GalraNo.Core.Logging
{
    /// <summary>
    /// Writes the process's log to Logs/GalraNo.log beside the program, one line an entry.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// This is a static lock, so it serialises writers only within this process.
        /// </summary>
        private static readonly object sync = new object();

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(string message, string detail)
        {
            Write("ERROR", message + " " + detail);
        }

        public static void Warning(string message)
        {
            Write("WARN", message);
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Trace(string message)
        {
            Write("TRACE", message);
        }

        /// <summary>
        /// The caller builds the message even when the condition is false, because only the write
        /// is skipped.
        /// </summary>
        public static void Trace(bool condition, string message)
        {
            if (condition)
            {
                Trace(message);
            }
        }

        private static void Write(string level, string message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            // The invariant culture keeps the local-time stamp, with its milliseconds, in the same
            // form on every machine locale.
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine);
            lock (sync)
            {
                // CreateDirectory does nothing if the folder already exists, so the folder is
                // recreated on the next write if it has been deleted.
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "GalraNo.log"), line);
            }
        }
    }
}
