using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Key for a boolean setting. Without an explicit converter, it uses the shared bool converter
    /// prerequisite.
    /// </summary>
    [Serializable]
    [ImmutableObject(true)]
    public sealed class BooleanSettingsKey : BaseSettingsKey<bool>
    {
        /// <summary>
        /// No default is provided, so IsDefaultValueProvided stays false.
        /// </summary>
        public BooleanSettingsKey(string key)
            : base(key: key, converterPrerequisite: ProviderSettingsPrerequisite.BoolValueConverterProviderKey)
        {
        }

        public BooleanSettingsKey(string key, bool defaultValue)
            : this(key: key, defaultValue: defaultValue, valueConverterPrerequisite: ProviderSettingsPrerequisite.BoolValueConverterProviderKey)
        {
        }

        /// <summary>
        /// These guards repeat the base checks, so a null name or converter is rejected here as
        /// well.
        /// </summary>
        public BooleanSettingsKey(string key, bool defaultValue, KeyedPrerequisite<string, bool> valueConverterPrerequisite)
            : base(key: key, defaultValue: defaultValue, prerequisite: valueConverterPrerequisite)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(valueConverterPrerequisite, nameof(valueConverterPrerequisite));
        }
    }
}
