namespace GarlaTro.Preferences.Contracts;

using GarlaTro.Contracts.Prerequisites;

/// <summary>
/// Type that contains provider-specific preference prerequisite keys.
/// </summary>
public static class ProviderPreferencePrerequisites
{
    /// <summary>
    /// Provides <see cref="PreferencePrerequisite{T}"/> implementation.
    /// </summary>
    public static readonly KeyedPrerequisite<PreferenceKey, object> ProviderKey = new KeyedPrerequisite<PreferenceKey, object>();

    /// <summary>
    /// Provides <see cref="IPreferenceStorage{T}" /> instances.
    /// </summary>
    public static readonly KeyedPrerequisite<PreferenceKey, IPreferenceStorage> StorageProviderKey = new KeyedPrerequisite<PreferenceKey, IPreferenceStorage>();
}
