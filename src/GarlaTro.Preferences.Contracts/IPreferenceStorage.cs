using System;
using System.Threading.Tasks;

namespace GarlaTro.Preferences.Contracts
{
  /// <summary>
  /// Represents the storage for a preference, seen without its value type.
  /// </summary>
  public interface IPreferenceStorage
  {
  }

  /// <summary>
  /// Represents the storage for preference.
  /// </summary>
  public interface IPreferenceStorage<T> : IPreferenceStorage, IObservable<Preference<T>>
  {
    /// <summary>
    /// Gets the value asynchronously.
    /// </summary>
    Task<Preference<T>> GetValueAsync();

    /// <summary>
    /// Writes the specified value asynchronously.
    /// </summary>
    /// <param name="value">The value to write.</param>
    Task WriteAsync(T value);

    /// <summary>
    /// Subscribes to changes using the specified <see cref="Action{T}"/>.
    /// </summary>
    IDisposable Subscribe(Action<Preference<T>> observer);
  }
}
