using System.Threading.Tasks;

namespace GarlaTro.Preferences.Contracts
{
  /// <summary>
  ///   Provides access to application and user preferences
  /// </summary>
  public interface IPreferenceService
  {
    /// <summary>
    ///   Asynchronously load the preference with given <paramref name="key" />
    /// </summary>
    /// <param name="key">Preference key. Must not be <see langword="null" />.</param>
    Task<string> LoadPreferenceAsync(string key);

    /// <summary>
    ///   Asynchronously saves the preference with given <paramref name="key" /> and <paramref name="data" />.
    /// </summary>
    /// <param name="key">Preference key. Must not be <see langword="null" />.</param>
    /// <param name="data">Must not be <see langword="null"/>.</param>
    Task SavePreferenceAsync(string key, string data);
  }
}
