namespace GarlaTro.Preferences.Contracts.Implementation;

/// <summary>
/// Provides <see cref="IPreferenceStorage{T}"/> instances for preference keys.
/// </summary>
internal interface IPreferenceStorageRepository
{
    /// <summary>
    /// Gets the storage for the specified preference key.
    /// </summary>
    /// <param name="preferenceKey">The preference key.</param>
    IPreferenceStorage<T> GetStorage<T>(PreferenceKey preferenceKey);
}
