/*
 * Supplies timestamps as the time elapsed since this instance was created, measured by a Stopwatch
 * started in the field initializer.
 */
using System;
using System.Diagnostics;

namespace GarlaTro.Core.Logging
{
    internal sealed class TimeStampProvider : ITimeStampProvider
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
                                         
        public TimeSpan GetTimeStamp()
        {
            return _stopwatch.Elapsed;
        }
    }
}
