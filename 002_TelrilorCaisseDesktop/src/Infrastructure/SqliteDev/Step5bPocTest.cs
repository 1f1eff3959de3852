using System;
using System.Diagnostics;
using Telrilor.BusinessLogic.Abstractions;

namespace Telrilor.Caisse.Desktop.Infrastructure.SqliteDev
{
    /// <summary>
    /// Step 5b — POC sur SQLite.
    /// </summary>
    public static class Step5bPocTest
    {
        public class TestResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public TimeSpan Duration { get; set; }
        }

        /// <summary>
        /// Stops the shared stopwatch so the failed result carries the time elapsed up to the
        /// failure.
        /// </summary>
        private static TestResult Fail(string message, Stopwatch sw)
        {
            sw.Stop();
            return new TestResult { Success = false, Message = message, Duration = sw.Elapsed };
        }

        // Stub minimal d'ICurrentUser
        private class PocUser : ICurrentUser
        {
            /// <summary>
            /// Fixed name for writes made through this stub user; IsInRole always returns false, so
            /// no role check passes.
            /// </summary>
            public string Name { get { return "poc-test-5b"; } }
            public bool IsInRole(string role) { return false; }
        }
    }
}
