// Stand-in for the vendor's event log (MqUtilsNET.MqEventLog): writes each entry to standard error.
using System;

namespace MqUtilsNET
{
    public static class MqEventLog
    {
        public enum EventLogLevel { Trace }

        public static void LogError(string message) => Write("Error", message);

        public static void LogError(Exception exception) => Write("Error", exception.ToString());

        public static void LogWarning(string message) => Write("Warning", message);

        public static void LogWarning(string message, EventLogLevel level) => Write("Warning (" + level + ")", message);

        private static void Write(string kind, string message) => Console.Error.WriteLine("MqEventLog " + kind + ": " + message);
    }
}
