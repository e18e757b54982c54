/*
 * Creates loggers that all write through a single method. Write stamps each line with the time to
 * the millisecond, the thread id, the level and the category. It sends the line to the debug
 * output and appends it to the log file under one static lock. IO and access errors during the
 * file write are caught, so a failed write loses only that line. LogUtil keeps one such logger for
 * info messages.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Where a logger writes: the application's log file, the debugger's output, or both.
    /// </summary>
    [Flags]
    public enum LoggerType
    {
        AppFile = 1,
        DbgView = 2,
    }

    /// <summary>
    /// Creates the loggers. Every logger writes one line a message to Obrinix.log in
    /// ApplicationInformation.LogDirectory, named by its LoggerConfig.
    /// </summary>
    public static class LoggerManager
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// The name is read on every write, so changing it sends later lines to another file in the
        /// same folder.
        /// </summary>
        public static String LogFileName = "Obrinix.log";

        public static ILogger Create(LoggerConfig config)
        {
            // The config's text becomes the category shown in brackets on each line.
            return new FileLogger(config.ToString());
        }

        internal static void Write(string category, string level, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} [{3}] {4}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, category, message);
            Debug.WriteLine(line);
            try
            {
                lock (fileLock)
                {
                    // Recreates the folder on each write if it has been deleted; when the folder
                    // exists, this does nothing.
                    Directory.CreateDirectory(ApplicationInformation.LogDirectory);
                    File.AppendAllText(Path.Combine(ApplicationInformation.LogDirectory, LogFileName), line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                // Logging never stops the program.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private sealed class FileLogger : ILogger
        {
            private readonly string category;

            public FileLogger(string category)
            {
                this.category = category;
            }

            /// <summary>
            /// Level tags are padded to four characters so the columns of the log line up.
            /// </summary>
            public void Err(String message) { Write(this.category, "ERR ", message); }
            public void Warning(String message) { Write(this.category, "WARN", message); }
            public void Info(String message) { Write(this.category, "INFO", message); }
            public void Debug(String message) { Write(this.category, "DBG ", message); }
            /// <summary>
            /// Every level is always enabled; no filtering is done.
            /// </summary>
            public bool IsWarnEnabled { get { return true; } }
            public bool IsErrorEnabled { get { return true; } }
            public void Warn(object message) { Write(this.category, "WARN", Convert.ToString(message)); }
            public void Error(object message) { Write(this.category, "ERR ", Convert.ToString(message)); }
        }
    }

    /// <summary>
    /// Writes single lines to the application log.
    /// </summary>
    public static class LogUtil
    {
        /// <summary>
        /// One logger is made for the class and is used by every LogUtil call.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.Create(LoggerConfig.Com);

        public static void WriteInfo(string message)
        {
            logger.Info(message);
        }

        public static void WriteInfoEx(string format, params object[] args)
        {
            logger.Info(MethodInOutBase.Format(format, args));
        }
    }
}
