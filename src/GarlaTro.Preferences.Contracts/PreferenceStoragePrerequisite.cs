namespace GarlaTro.Preferences.Contracts;

using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

/// <summary>
/// Represents the prerequisite for <see cref="IPreferenceStorage{T}" />.
/// </summary>
[Serializable]
[ImmutableObject(true)]
public sealed class PreferenceStoragePrerequisite<T> : KeyedPrerequisite<PreferenceKey, IPreferenceStorage<T>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PreferenceStoragePrerequisite{T}"/> class.
    /// </summary>
    /// <param name="key">Preference key.</param>
    public PreferenceStoragePrerequisite(PreferenceKey key)
      : base(key)
    {
      // Runs after the base constructor, so a null key reaches the base before being rejected.
      Guard.ArgumentIsNotNull(key, "key");
    }

    /// <summary>
    /// Converts this instance to provider key.
    /// </summary>
    protected override BasePrerequisite ConvertToProviderKey()
    {
      // All typed storage prerequisites share one provider key; the value type is taken from the
      // prerequisite type at resolution.
      return ProviderPreferencePrerequisites.StorageProviderKey;
    }
}
