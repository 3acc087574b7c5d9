namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Finite progress stage.
/// </summary>
public interface IFiniteStage : IStage
{
    /// <summary>
    /// Progress with <see cref="IUnitProgress.Units"/>.
    /// </summary>
    IUnitProgress ProgressUnits { get; }
   }
