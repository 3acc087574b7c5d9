namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Stage type.
/// </summary>
public enum StageType
{
    /// <summary>
    /// Indefinite progress.
    /// </summary>
    Indefinite,

    /// <summary>
    /// Finite progress.
    /// </summary>
    Finite
}
