namespace GarlaTro.Magneto.Contracts;

/// <summary>
/// Stage which lasts for unknown time.
/// </summary>
public interface IIndefiniteStage : IStage
{
}
