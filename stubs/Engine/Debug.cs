// Stand-in for Unity's engine: Debug logging to standard output.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    internal sealed class UnityLogger : ILogger
    {
        public bool logEnabled { get; set; }

        internal UnityLogger()
        {
            logEnabled = true;
        }

        public void Log(LogType logType, object message)
        {
            if (!logEnabled)
            {
                return;
            }
            string text = message == null ? "Null" : message.ToString();
            string prefix;
            switch (logType)
            {
                case LogType.Error: prefix = "[Error] "; break;
                case LogType.Assert: prefix = "[Assert] "; break;
                case LogType.Warning: prefix = "[Warning] "; break;
                case LogType.Exception: prefix = "[Exception] "; break;
                default: prefix = "[Log] "; break;
            }
            Console.Out.WriteLine(prefix + text);
            // The callback gets an empty stack trace, where Unity passes the real one.
            Application.RaiseLog(text, "", logType);
        }
    }

    public static class Debug
    {
        static readonly ILogger s_logger = new UnityLogger();

        public static ILogger unityLogger
        {
            get { return s_logger; }
        }

        public static void Log(object message)
        {
            s_logger.Log(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            s_logger.Log(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            s_logger.Log(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            s_logger.Log(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            s_logger.Log(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            s_logger.Log(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            s_logger.Log(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            s_logger.Log(LogType.Exception, exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            s_logger.Log(LogType.Exception, exception);
        }
    }
}
