// Stand-in for the maker's PriveLio framework (not to be had): logging and asserts that log, never throw.
using UnityEngine;

namespace PriveLio.Diagnostics
{
    public static class Debugger
    {
        public static void Log(object message) { Debug.Log(message); }
        public static void LogError(object message) { Debug.LogError(message); }
        public static void Assert(bool condition) { Assert(condition, "Assertion failed"); }
        public static void Assert(bool condition, string message) { if (!condition) Debug.LogError("Assert: " + message); }
    }
}
