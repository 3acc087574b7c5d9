using System;
using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.Model.Stage;

/// <summary>
/// Stage state descriptor.
/// </summary>
interface IStageDescriptor : IComparable<IStageDescriptor>
{
    /// <summary>
    /// Stage Start time Time Stamp.
    /// </summary>
    DateTime TimeStamp { get; }

    /// <summary>
    /// Stage object.
    /// </summary>
    IStage Stage { get; }

    /// <summary>
    /// Stage target progress.
    /// </summary>
    IUnitProgress Target { get; }
}
