/*
 * Exposes layout loading progress as a stream of loading-stage event streams.
 */
using System;

namespace BrariVan.Shell.Contracts
{
    public interface ILayoutLoadingProgressReporter
    {
        IObservable<IObservable<ApplicationLoadingStageEvent>> LoadingProgress { get; }
    }
}
