namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Splash Screen stage visitor interface.
/// </summary>
public interface IStageVisitor
{
    /// <summary>
    /// Visit to Finite stage handler.
    /// </summary>
    /// <param name="stage">Stage.</param>
    void Visit(IFiniteStage stage);

    /// <summary>
    /// Visit to Indefinite stage handler.
    /// </summary>
    /// <param name="stage">Stage.</param>
    void Visit(IIndefiniteStage stage);
}
