using System;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;
using IPrerequisite = GarlaTro.Contracts.Prerequisites.IPrerequisite;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Provides base key for well known setting.
    /// </summary>
    public abstract class BaseSettingsKey
        : IEquatable<BaseSettingsKey>
    {
        /// <summary>
        /// Initialize instance of key for well known setting.
        /// </summary>
        /// <param name="key">Key name in settings collections.</param>
        internal BaseSettingsKey(string key, IPrerequisite converterPrerequisite)
        {
            // Both values are required, because Equals reads the converter prerequisite without a
            // null check.
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(converterPrerequisite, nameof(converterPrerequisite));
            Key = key;
            ValueConverterPrerequisite = converterPrerequisite;
        }

        /// <summary>
        /// Setting key.
        /// </summary>
        public string Key { get; private set; }

        public IPrerequisite ValueConverterPrerequisite { get; private set; }

        public override bool Equals(object other)
        {
            // A non-key object, or a null one, becomes null and so compares unequal.
            return Equals(other as BaseSettingsKey);
        }

        public bool Equals(BaseSettingsKey other)
        {
            // Keys of different concrete types never compare equal, even when they share a name
            // and a converter.
            return other != null
                && other.GetType() == GetType()
                && other.Key == Key
                && ValueConverterPrerequisite.Equals(other.ValueConverterPrerequisite);
        }

        /// <summary>
        /// Only the name is hashed, so keys that differ just in their converter still collide, but
        /// equal keys keep equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
