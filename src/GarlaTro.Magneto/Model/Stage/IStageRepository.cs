using System;

namespace GarlaTro.Magneto.Model.Stage;

/// <summary>
/// History of splash screen stages.
/// </summary>
interface IStageRepository
{
    /// <summary>
    /// Allows subscribing for repository changes.
    /// </summary>
    IObservable<IStageDescriptor> Stages { get; }

    /// <summary>
    /// Adds stage to history.
    /// </summary>
    /// <param name="descriptor">Stage state descriptor.</param>
    void Add(IStageDescriptor descriptor);

    /// <summary>
    /// Removes stage from history.
    /// </summary>
    /// <param name="descriptor">Stage state descriptor.</param>
    void Remove(IStageDescriptor descriptor);
}
