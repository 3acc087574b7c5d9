/*
 * Logs a method call with its named arguments when it starts, and logs its elapsed time when the
 * returned scope is disposed.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    /// <summary>
    /// MeasureDurationOfMethodCall, which AppLaunchRibbonServiceAdapter calls: logs the call with
    /// its arguments, and its duration when the returned scope is disposed.
    /// </summary>
    internal static class LogDurationExtensions
    {
        public static IDisposable MeasureDurationOfMethodCall(this ILog log, string methodName, params (string Name, object Value)[] arguments)
        {
            // Arguments ("appKey", "x") and ("id", 3) for "Launch" give the text "Launch(appKey:
            // x, id: 3)", which both log lines share.
            var call = methodName + "(" + string.Join(", ", arguments.Select(a => a.Name + ": " + a.Value)) + ")";
            log.Debug(call + " started");
            return new DurationScope(log, call);
        }

        private sealed class DurationScope : IDisposable
        {
            private readonly ILog _log;
            private readonly string _call;
            /// <summary>
            /// Starts when the scope is created, right after the started line is logged.
            /// </summary>
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            public DurationScope(ILog log, string call)
            {
                _log = log;
                _call = call;
            }

            public void Dispose()
            {
                // Writes one line on every Dispose call.
                _log.InfoFormat("{0} took {1} ms", _call, _stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
