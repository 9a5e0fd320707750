/*
 * Routes log messages to Plugin.Logger's CrossLogger.Current, dropping them unless both the
 * instance's IsEnabled and the global Settings.IsLogEnabled are true. CreateTagInstance supplies
 * one instance per tag, caches it in the static Dictionary and sets its IsEnabled from the
 * Settings flag for its LogTagType. After a setting changes, RefreshEnabledLog re-reads that flag
 * for the cached instances. Warn, Error and Fatal append the calling member, file and line to the
 * message, and the tag-less overloads pass these through so that they name the original caller.
 */
using Plugin.Logger.Abstractions;
using System;
using System.Collections.Generic;

namespace WELVANOR.Helpers {  public class LogHelper
    {
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Registry of tagged instances keyed by tag. In the shown code only CreateTagInstance adds
        /// to it, and RefreshEnabledLog walks it.
        /// </summary>
        public static Dictionary<string, LogHelper> Dictionary = new Dictionary<string, LogHelper>();

        private static LogHelper instance = null;
        /// <summary>
        /// The shared instance comes from the parameterless constructor and is not stored in
        /// Dictionary, so RefreshEnabledLog never changes it.
        /// </summary>
        public static LogHelper I { get { if (instance == null) { instance = new LogHelper(); } return instance; } }

        public string Tag { get; set; }

        public LogTagType LogTagType { get; set; }

        /// <summary>
        /// Enabled regardless of per-type settings; LogTagType keeps its default value.
        /// </summary>
        public LogHelper()
        {
            IsEnabled = true;
            Tag = "communicatorLog";
        }

        /// <summary>
        /// Takes IsEnabled from the Settings flag for tagType at construction time; later setting
        /// changes reach it only through RefreshEnabledLog.
        /// </summary>
        public LogHelper(string tag, LogTagType tagType)
        {
            IsEnabled = GetIsEnabledPreferences(tagType);
            Tag = tag;
            LogTagType = tagType;
        }

        public void Log(LogLevel logType, string tag, string message, Exception exception = null)
        {
            // Both switches must be on. The global one is read on every call, so turning it off
            // silences all instances at once.
            if (!IsEnabled || !Settings.IsLogEnabled)
                return;

            Plugin.Logger.CrossLogger.Current.Log(logType, tag, message, exception);
        }

        /// <summary>
        /// When tag is already cached, returns that instance with its original LogTagType, even if
        /// tagType differs. ValueOf gets no logger here, so a miss is silent.
        /// </summary>
        public static LogHelper CreateTagInstance(string tag, LogTagType tagType)
        {

            LogHelper logTag = Dictionary.ValueOf(tag);
            if (logTag == null)
            {
                logTag = new LogHelper(tag, tagType);
                Dictionary.TryAdd(tag, logTag);
            }

            return logTag;
        }

        public static void RefreshEnabledLog(LogTagType tagType)
        {
            // Matches on LogTagType rather than tag, so every cached instance of that type is
            // updated.
            foreach (KeyValuePair<string, LogHelper> pair in LogHelper.Dictionary)
            {
                LogHelper log = pair.Value;

                if (log.LogTagType == tagType)
                    log.IsEnabled = GetIsEnabledPreferences(tagType);
            }
        }

        /// <summary>
        /// General follows the same global flag that every log call also checks. A type without a
        /// case returns false, which leaves its instances disabled.
        /// </summary>
        private static bool GetIsEnabledPreferences(LogTagType tagType)
        {
            switch (tagType)
            {
                case LogTagType.RESTApi:
                    return Settings.IsRESTApiLogEnabled;
                case LogTagType.AsterisksConnection:
                    return Settings.IsAsterisksConnectionLogEnabled;
                case LogTagType.AsterisksEvent:
                    return Settings.IsAsterisksEventLogEnabled;
                case LogTagType.CommunicatorConnection:
                    return Settings.IsCommunicatorConnectionLogEnabled;
                case LogTagType.CommunicatorEvent:
                    return Settings.IsCommunicatorEventLogEnabled;
                case LogTagType.PhonesActivity:
                    return Settings.IsPhonesActivityLogEnabled;
                case LogTagType.Transfercall:
                    return Settings.IsTransfercallLogEnabled;
                case LogTagType.General:
                    return Settings.IsLogEnabled;
                default:
                    return false;
            }
        }

        public void Debug(string tag, string message, Exception exception = null)
        {
            if (!IsEnabled || !Settings.IsLogEnabled)
                return;

            Plugin.Logger.CrossLogger.Current.Debug(tag, message, exception);
        }

        public void Info(string tag, string message, Exception exception = null)
        {
            if (!IsEnabled || !Settings.IsLogEnabled)
                return;

            Plugin.Logger.CrossLogger.Current.Info(tag, message, exception);
        }

        /// <summary>
        /// A call with two strings binds here as (tag, message) rather than to the message-only
        /// overload, because the second string cannot convert to Exception.
        /// </summary>
        public void Warn(string tag, string message, Exception exception = null,
        [System.Runtime.CompilerServices.CallerMemberName]string caller = null,
        [System.Runtime.CompilerServices.CallerFilePath]string callingFilePath = null,
        [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0)
        {
            if (!IsEnabled || !Settings.IsLogEnabled)
                return;
            // Caller details go on a new line after the message, e.g. "Timeout\nLoad
            // C:\src\Page.cs 42".
            Plugin.Logger.CrossLogger.Current.Warn(tag, message + $"\n{caller} {callingFilePath} {lineNumber}", exception);
        }

        public void Error(string tag, string message, Exception exception = null,
        [System.Runtime.CompilerServices.CallerMemberName]string caller = null,
        [System.Runtime.CompilerServices.CallerFilePath]string callingFilePath = null,
        [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0)
        {
            if (!IsEnabled || !Settings.IsLogEnabled)
                return;
            Plugin.Logger.CrossLogger.Current.Error(tag, message + $"\n{caller} {callingFilePath} {lineNumber}", exception);
        }

        public void Fatal(string tag, string message, Exception exception = null,
        [System.Runtime.CompilerServices.CallerMemberName]string caller = null,
        [System.Runtime.CompilerServices.CallerFilePath]string callingFilePath = null,
        [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0)
        {
            if (!IsEnabled || !Settings.IsLogEnabled)
                return;
            Plugin.Logger.CrossLogger.Current.Fatal(tag, message + $"\n{caller} {callingFilePath} {lineNumber}", exception);
        }

        /// <summary>
        /// Texts under 2000 characters go out in one Log call, because chunkCount is the whole
        /// number of 1000-character pieces and only counts above 1 split the text. For 2500
        /// characters chunkCount is 2, and i runs from 0 to 2, logging 0–1000, 1000–2000 and
        /// 2000–2500 under the fixed tag "LongLog()". The pieces are framed by Warn markers under
        /// the given tag.
        /// </summary>
        public void LongLog(LogLevel logType, string tag, string veryLongString)
        {
            if (!IsEnabled || !Settings.IsLogEnabled)
                return;
            int logMaxLen = 1000;
            var chunkCount = veryLongString.Length / logMaxLen;

            if(chunkCount <= 1)
                Log(logType, tag, veryLongString);
            else
            {
                Warn(tag, "------------------ Start of LongLog() ------------------");
                for (var i = 0; i <= chunkCount; i++)
                {
                    int start = i * logMaxLen;
                    int end = (i + 1) * logMaxLen;
                    // Clamps the last piece to the end of the string so that Substring stays in
                    // range.
                    end = end > veryLongString.Length ? veryLongString.Length : end;
                    Log(logType, "LongLog()", veryLongString.Substring(start, end - start));
                }
            }

            // Uses the same condition as the split branch, so the end marker appears only when the
            // start marker did.
            if (chunkCount > 1)
                Warn(tag, "------------------ End of LongLog() ------------------");
        }

        // - Use this object creation log methods -

        // Logging with the same tag used when LogHelper object is created.
        public void Log(LogLevel logType, string message, Exception exception = null)
        {
            Log(logType, Tag, message, exception);
        }

        // Logging with the same tag used when LogHelper object is created.
        public void Debug(string message, Exception exception = null)
        {
            Debug(Tag, message, exception);
        }

        // Logging with the same tag used when LogHelper object is created.
        public void Info(string message, Exception exception = null)
        {
            Info(Tag, message, exception);
        }

        // Logging with the same tag used when LogHelper object is created.
        public void Warn(string message, Exception exception = null,
        [System.Runtime.CompilerServices.CallerMemberName]string caller = null,
        [System.Runtime.CompilerServices.CallerFilePath]string callingFilePath = null,
        [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0)
        {
            // Passing caller, callingFilePath and lineNumber on explicitly keeps the original call
            // site; without them, the compiler would fill in this forwarding method instead.
            Warn(Tag, message, exception, caller, callingFilePath, lineNumber);
        }

        // Logging with the same tag used when LogHelper object is created.
        public void Error(string message, Exception exception = null,
        [System.Runtime.CompilerServices.CallerMemberName]string caller = null,
        [System.Runtime.CompilerServices.CallerFilePath]string callingFilePath = null,
        [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0)
        {
            // Forwards the caller details for the same reason as Warn.
            Error(Tag, message, exception, caller, callingFilePath, lineNumber);
        }

        // Logging with the same tag used when LogHelper object is created.
        public void Fatal(string message, Exception exception = null,
        [System.Runtime.CompilerServices.CallerMemberName]string caller = null,
        [System.Runtime.CompilerServices.CallerFilePath]string callingFilePath = null,
        [System.Runtime.CompilerServices.CallerLineNumber]int lineNumber = 0)
        {
            Fatal(Tag, message, exception, caller, callingFilePath, lineNumber);
        }

        // Logging with the same tag used when LogHelper object is created.
        public void LongLog(LogLevel logType, string veryLongString)
        {
            LongLog(logType, Tag, veryLongString);
        }
    }
}
