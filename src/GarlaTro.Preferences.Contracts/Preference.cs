namespace GarlaTro.Preferences.Contracts;

using System;
using System.Collections.Generic;

/// <summary>
/// Type that contains optional preference of the specified type.
/// </summary>
/// <typeparam name="T">The value type.</typeparam>
public struct Preference<T> : IEquatable<Preference<T>>
{
    /// <summary>
    /// Default(Preference&lt;T&gt;) has _hasValue false, so the parameterless struct state always
    /// means "no value".
    /// </summary>
    private readonly T _value;
    private readonly bool _hasValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="Preference{T}"/> type.
    /// </summary>
    /// <param name="value">The value.</param>
    public Preference(T value)
    {
      _value = value;
      // Set even when value is null, so a Preference built from null still reports HasValue.
      _hasValue = true;
    }

    /// <summary>
    /// Gets a value indicating whether this instance has value.
    /// </summary>
    public bool HasValue
    {
      get { return _hasValue; }
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <exception cref="InvalidOperationException">The preference does not have value.</exception>
    public T Value
    {
      get
      {
        if (!_hasValue)
        {
          throw new InvalidOperationException(Properties.Resources.PreferenceDoesNotHaveValue);
        }
        return _value;
      }
    }

    /// <summary>
    /// Gets the value or default.
    /// </summary>
    public T GetValueOrDefault()
    {
      if (!_hasValue)
      {
        return default(T);
      }

      return _value;
    }

    /// <summary>
    /// Gets the value or the specified default value.
    /// </summary>
    public T GetValueOrDefault(T defaultValue)
    {
      if (!_hasValue)
      {
        return defaultValue;
      }

      return _value;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
      // Empty string covers both "no value" and a held null, so ToString cannot tell them apart.
      if (!_hasValue || _value == null)
      {
        return string.Empty;
      }

      return _value.ToString();
    }

    /// <summary>
    /// Determines whether the other specified object is equal to this instance.
    /// </summary> 
    public bool Equals(Preference<T> other)
    {
      // HasValue is compared first, so an empty preference never equals one holding default(T).
      return other._hasValue == _hasValue && EqualityComparer<T>.Default.Equals(other._value, _value);
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    public override int GetHashCode()
    {
      // Returns 0 for both empty and held-null cases; consistent with Equals because equal
      // instances still hash alike.
      if (!_hasValue || _value == null)
      {
        return 0;
      }

      return _value.GetHashCode();
    }
}
