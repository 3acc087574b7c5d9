/*
 * Supplies one shared do-nothing logging scope per result type, for use where nothing should be
 * logged. Complete, BeginScope and Dispose all have no effect.
 */
using System;

namespace GarlaTro.Core.Logging
{

    internal static class LoggingScopeExtensions
    {
        public static ILoggingScope<T> Empty<T>()
        {
            return EmptyLoggingScope<T>.Instance;
        }

        private sealed class EmptyLoggingScope<T> : ILoggingScope<T>
        {
            public readonly static EmptyLoggingScope<T> Instance = new EmptyLoggingScope<T>();

            public void Complete(T result)
            {
            }

            public IDisposable BeginScope()
            {
                // Returning itself makes disposing the begun scope a no-op as well.
                return this;
            }

            public void Dispose()
            {
            }
        }
    }

}
