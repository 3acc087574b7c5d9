/*
 * Measures the time between Start and Stop, read from Elapsed.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Time
{
    public interface IStopwatch
    {
        void Start();
        void Stop();
        TimeSpan Elapsed { get; }
    }
}
