namespace GarlaTro.Preferences.Contracts;

using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

/// <summary>
/// Represents a prerequisite for <see cref="Preference{T}"/> type.
/// </summary>
[Serializable]
[ImmutableObject(true)]
public sealed class PreferencePrerequisite<T> : KeyedPrerequisite<PreferenceKey, Preference<T>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PreferencePrerequisite{T}"/> class.
    /// </summary>
    /// <param name="key">Preference key.</param>
    public PreferencePrerequisite(PreferenceKey key)
      : base(key)
    {
      // Runs after the base constructor has already received the key, so a null key reaches the
      // base first.
      Guard.ArgumentIsNotNull(key, "key");
    }

    /// <summary>
    /// Only for internal formatters.
    /// </summary>
    internal PreferencePrerequisite() { }

    /// <summary>
    /// Converts this instance to provider key.
    /// </summary>
    protected override BasePrerequisite ConvertToProviderKey()
    {
      // Every typed preference prerequisite maps to one shared provider key; the value type is
      // recovered later from PrerequisiteType.
      return ProviderPreferencePrerequisites.ProviderKey;
    }
}
