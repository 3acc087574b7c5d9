namespace GarlaTro.Preferences.Contracts;

using System.Collections.Generic;
using BrariVan.Common;

/// <summary>
/// Type that builds <see cref="PreferenceKey"/> instances.
/// </summary>
public sealed class PreferenceKeyBuilder
{
    private readonly List<string> _levels = new List<string>();
    private string _key;
    private bool _isPublic;

    /// <summary>
    /// Adds the level.
    /// </summary>
    /// <param name="level">The level.</param>
    public PreferenceKeyBuilder AddLevel(string level)
    {
      // Empty levels are rejected because they would produce doubled delimiters in the path.
      Guard.ArgumentIsNotEmpty(level, "level");

      _levels.Add(level);
      return this;
    }

    /// <summary>
    /// Adds the key.
    /// </summary>
    /// <param name="key">The key.</param>
    public PreferenceKeyBuilder AddKey(string key)
    {
      // Only null is checked here; an empty key is caught later in Validate.
      Guard.ArgumentIsNotNull(key, "key");

      _key = key;
      return this;
    }

    /// <summary>
    /// Sets the key as public non-default application accessible key.
    /// </summary>
    public PreferenceKeyBuilder AsPublic()
    {
      _isPublic = true;
      return this;
    }

    /// <summary>
    /// Builds the preference key.
    /// </summary>
    public PreferenceKey Build()
    {
        Validate();
        // The key copies the level list, so the builder can be reused without affecting built
        // keys.
        return new PreferenceKey(_levels, _key, _isPublic);
    }

    private void Validate()
    {
        // Both checks run at build time, so the builder may receive levels and key in any order.
        Guard.IsTrue(_levels.Count > 0, "No levels were added");
        Guard.IsTrue(!string.IsNullOrEmpty(_key), "Key is not specified");
    }
}
