/*
 * Registers, under a key, a stream of streams of loading-stage events.
 */
using System;

namespace BrariVan.Shell.Contracts
{
    public interface IApplicationLoadingStageEventDispatcher
    {
        void RegisterEventSource(object key, IObservable<IObservable<ApplicationLoadingStageEvent>> eventSource);
    }
}
