// Stand-in for the Plugin.Logger package (not served here): a small logger that appends each line
// to a log file (the host names it) and writes it to debug output.
using System;
using System.IO;

namespace Plugin.Logger.Abstractions
{
    /// <summary>
    /// Builds each log line from the local time, level, tag, message and any exception and writes
    /// it to debug output. When LogFilePath is set, it also appends the line to that file under one
    /// lock shared by every logger. CrossLogger.Current holds a single shared instance.
    /// </summary>
    public enum LogLevel { Debug, Info, Warn, Error, Fatal }

    public interface ILogger
    {
        void Log(LogLevel level, string tag, string message, Exception exception = null);
        void Debug(string tag, string message, Exception exception = null);
        void Info(string tag, string message, Exception exception = null);
        void Warn(string tag, string message, Exception exception = null);
        void Error(string tag, string message, Exception exception = null);
        void Fatal(string tag, string message, Exception exception = null);
    }
}

namespace Plugin.Logger
{
    using Plugin.Logger.Abstractions;

    public class FileLogger : ILogger
    {
        static readonly object gate = new object();

        /// <summary>The file the lines are appended to; none until the platform sets it.</summary>
        public string LogFilePath { get; set; }

        public void Log(LogLevel level, string tag, string message, Exception exception = null)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} [{tag}] {message}{(exception == null ? "" : " " + exception)}";
            System.Diagnostics.Debug.WriteLine(line);
            if (string.IsNullOrEmpty(LogFilePath))
                return;
            lock (gate)
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
        }

        public void Debug(string tag, string message, Exception exception = null) => Log(LogLevel.Debug, tag, message, exception);
        public void Info(string tag, string message, Exception exception = null) => Log(LogLevel.Info, tag, message, exception);
        public void Warn(string tag, string message, Exception exception = null) => Log(LogLevel.Warn, tag, message, exception);
        public void Error(string tag, string message, Exception exception = null) => Log(LogLevel.Error, tag, message, exception);
        public void Fatal(string tag, string message, Exception exception = null) => Log(LogLevel.Fatal, tag, message, exception);
    }

    public static class CrossLogger
    {
        public static FileLogger Current { get; } = new FileLogger();
    }
}
