namespace GarlaTro.Magneto.Contracts;
/// <summary>
/// Progress with units measure.
/// </summary>
public interface IUnitProgress
{
    /// <summary>
    /// Value in <see cref="IUnitProgress.Units"/>.
    /// </summary>
    float Value { get; }

    /// <summary>
    /// Percentage in regard of the target progress.
    /// </summary>
    float Percentage { get; }

    /// <summary>
    /// Progress units.
    /// </summary>
    string Units { get; }
}
