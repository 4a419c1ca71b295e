// Stand-in for UnityEngine (the engine is not rebuilt here): Debug, the console log. Each call
// writes one line to the Console.Out of that moment: the message as is for Log, prefixed
// "[Warning] ", "[Error] " or "[Exception] " for the others.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object _lock = new object();

        public static void Log(object message, Object context = null)
        {
            Write("", message);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write("[Warning] ", message);
        }

        public static void LogError(object message, Object context = null)
        {
            Write("[Error] ", message);
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Write("[Exception] ", exception);
        }

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (_lock)
            {
                Console.Out.WriteLine(prefix + text);
            }
        }
    }
}
