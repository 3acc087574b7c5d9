namespace BrariVan.Common
{
    using System;

    /// <summary>
    /// A one-shot timer that calls its start, end and restart actions on a dispatcher (see
    /// <see cref="TimedAction"/>).
    /// </summary>
    public interface ITimedAction : IDisposable
    {
        bool IsActive { get; }

        void Initialize(TimeSpan interval, Action start, Action end, Action restart, IDispatcherFacade dispatcher, string description = null);

        void Start();

        void Stop();

        void Interrupt();
    }
}
