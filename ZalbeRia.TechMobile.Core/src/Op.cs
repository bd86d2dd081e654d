using System.Collections.Generic;
using System.Diagnostics;

namespace ZalbeRia.TechMobile.Core
{
    /// <summary>
    /// Times named operations: Out ends the last In and traces its duration. Nothing is
    /// recorded while Enable is false.
    /// </summary>
    public static class Op
    {
        private static readonly Stack<KeyValuePair<string, Stopwatch>> Operations = new Stack<KeyValuePair<string, Stopwatch>>();

        public static bool Enable { get; set; } = true;

        public static void In(string operationName)
        {
            if (Enable)
                lock (Operations)
                    Operations.Push(new KeyValuePair<string, Stopwatch>(operationName, Stopwatch.StartNew()));
        }

        public static void Out()
        {
            if (!Enable) return;
            lock (Operations)
            {
                if (Operations.Count == 0) return;
                var operation = Operations.Pop();
                Debug.WriteLine($"{operation.Key}: {operation.Value.ElapsedMilliseconds} ms");
            }
        }
    }
}
