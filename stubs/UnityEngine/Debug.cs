// Stand-in for UnityEngine.Debug (Unity engine): the console is standard output, one line a message.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => false;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>An exception with its stack, as the engine's console shows what a script threw.</summary>
        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception);
        }
    }
}
