namespace GarlaTro.UI.Contracts.Layout
{
  using System.Threading.Tasks;

  /// <summary>
  /// This interface allows to to read or modify the state of an <see cref="IUiComponent"/>.
  /// The every implementation represents the component's state.
  /// </summary>
  /// <typeparam name="TState">The type of the component state represented by this interface.</typeparam>
  public interface IStateOriginator<TState>
  {
    /// <summary>
    /// Reads the component's current state.
    /// </summary>
    Task<TState> GetStateAsync();

    /// <summary>
    /// Applies a state, typically one returned earlier by GetStateAsync.
    /// </summary>
    Task SetStateAsync(TState state);
  }
}
