// Stand-in for Unity's Debug: log lines on standard output ("Warning: ", "Error: ", "Exception: " prefixes).
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message) => Console.WriteLine(Format(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Format(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Format(message));

        // The exception and the top of its stack.
        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception.GetType().FullName + ": " + exception.Message);
            var trace = exception.StackTrace;
            if (!string.IsNullOrEmpty(trace)) Console.WriteLine("  " + trace.Split('\n')[0].Trim());
        }

        private static string Format(object message) =>
            message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message?.ToString() ?? "Null";
    }
}
