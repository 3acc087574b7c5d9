namespace GarlaTro.Preferences.Contracts;

using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common;

/// <summary>
/// Represents preference key.
/// </summary>
[Serializable]
public sealed class PreferenceKey : IEquatable<PreferenceKey>
{
    /// <summary>
    /// Joins levels and key in GetPath; levels ["a","b"] with key "c" give "a/b/c".
    /// </summary>
    private const string Delimiter = "/";
    private readonly string[] _levels;
    private readonly string _key;
    private readonly bool _public;

    /// <summary>
    /// Internal so keys come from PreferenceKeyBuilder, which enforces at least one level and a
    /// non-empty key.
    /// </summary>
    internal PreferenceKey(IEnumerable<string> levels, string key, bool isPublic)
    {
      Guard.ArgumentIsNotNull(levels, "levels");
      Guard.ArgumentIsNotNull(key, "key");

      // Copied to an array so later changes to the builder's list do not alter this key.
      _levels = levels.ToArray();
      _key = key;
      _public = isPublic;
    }

    /// <summary>
    /// Gets the levels.
    /// </summary>
    public IEnumerable<string> Levels
    {
      get { return _levels; }
    }

    /// <summary>
    /// Gets the key.
    /// </summary>
    public string Key
    {
      get { return _key; }
    }

    /// <summary>
    /// Gets a value indicating whether this key is public.
    /// </summary>
    public bool Public
    {
      get { return _public; }
    }

    /// <summary>
    /// Gets the key as path.
    /// </summary>
    public string GetPath()
    {
      return String.Join(Delimiter, Levels.Concat(new [] { Key }));
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    public override bool Equals(object other)
    {
      return Equals(other as PreferenceKey);
    }

    /// <summary>
    /// Determines whether the specified <see cref="PreferenceKey" /> is equal to this instance.
    /// </summary>
    public bool Equals(PreferenceKey other)
    {
      // All three parts must match; two keys with the same path but different Public flags are
      // distinct.
      return other is not null 
      && other._public == _public
      && other._key == _key
      && _levels.SequenceEqual(other._levels);
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    public override int GetHashCode()
    {    
      // Hashes only the key name, which is enough because equal instances always share it; keys
      // differing only in levels collide.
      return _key.GetHashCode();
    }
}
