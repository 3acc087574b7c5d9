using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Provides key to access to application settings of <see cref="T:System.Int32"/> type.
    /// </summary>
    [Serializable]
    [ImmutableObject(true)]
    public sealed class IntegerSettingsKey : BaseSettingsKey<int>
    {
        /// <summary>
        /// Initializes instance from setting key name.
        /// </summary>
        public IntegerSettingsKey(string key)
            : base(key: key, converterPrerequisite: ProviderSettingsPrerequisite.IntegerValueConverterProviderKey)
        {
        }

        /// <summary>
        /// Initializes instance from setting key name and default value.
        /// </summary>
        public IntegerSettingsKey(string key, int defaultValue)
            : this(key: key, defaultValue: defaultValue, valueConverterPrerequisite: ProviderSettingsPrerequisite.IntegerValueConverterProviderKey)
        {
        }

        /// <summary>
        /// Initializes instance from setting key name and default value.
        /// </summary>
        public IntegerSettingsKey(string key, int defaultValue, KeyedPrerequisite<string, int> valueConverterPrerequisite)
            : base(key: key, defaultValue: defaultValue, prerequisite: valueConverterPrerequisite)
        {
            // Same null checks as the base chain. They are kept so this constructor states its own
            // preconditions.
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(valueConverterPrerequisite, nameof(valueConverterPrerequisite));
        }
    }
}
