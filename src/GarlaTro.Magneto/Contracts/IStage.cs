namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Base stage interface. Switches between <see cref="IIndefiniteStage"/> and <see cref="IFiniteStage"/>.
/// </summary>
public interface IStage
{
    /// <summary>
    /// Stage progress message.
    /// </summary>
    string Message { get; }

    /// <summary>
    /// Stage type.
    /// </summary>
    StageType Type { get; }

    /// <summary>
    /// Accepts visitor to work with full stage types.
    /// </summary>
    /// <param name="visitor">Visitor to accept.</param>
    void AcceptVisitor(IStageVisitor visitor);
}
