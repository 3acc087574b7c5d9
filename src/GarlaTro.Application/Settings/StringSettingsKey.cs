using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Key for a string setting. By default, it converts values with the shared string converter
    /// prerequisite.
    /// </summary>
    [Serializable]
    [ImmutableObject(true)]
    public sealed class StringSettingsKey : BaseSettingsKey<string>
    {
        public StringSettingsKey(string key)
            : base(key: key, converterPrerequisite: ProviderSettingsPrerequisite.StringValueConverterProviderKey)
        {
        }

        /// <summary>
        /// The string default may itself be null. Only the key name and the converter are guarded.
        /// </summary>
        public StringSettingsKey(string key, string defaultValue)
            : this(key: key, defaultValue: defaultValue, valueConverterPrerequisite: ProviderSettingsPrerequisite.StringValueConverterProviderKey)
        {
        }

        /// <summary>
        /// Repeats the base null checks for the name and the converter prerequisite.
        /// </summary>
        public StringSettingsKey(string key, string defaultValue, KeyedPrerequisite<string, string> valueConverterPrerequisite)
            : base(key: key, defaultValue: defaultValue, prerequisite: valueConverterPrerequisite)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(valueConverterPrerequisite, nameof(valueConverterPrerequisite));
        }
    }
}
