using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Application.Settings;

namespace GarlaTro.Application.Contracts.Settings
{
    /// <summary>
    /// Represents a prerequisite to access to specific setting value.
    /// </summary>
    /// <typeparam name="T">Type of setting value.</typeparam>
    [Serializable]
    [ImmutableObject(true)]
    public sealed class SettingsValuePrerequisite<T> : KeyedPrerequisite<BaseSettingsKey<T>, T>
    {
        /// <summary>
        /// Throws when the key is null, since the metadata visit reads the key's converter
        /// prerequisite.
        /// </summary>
        public SettingsValuePrerequisite(BaseSettingsKey<T> key)
            : base(key: key)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
        }

        /// <inheritdoc />
        protected override BasePrerequisite ConvertToProviderKey() => ProviderSettingsPrerequisite.ValueProviderKey;

        /// <inheritdoc />
        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            // The key's converter prerequisite is visited after the base visit, so the converter
            // shows up as a dependency of the value.
            base.AcceptCore(visitor: visitor);
            Key.ConverterPrerequisite.Accept(visitor: visitor);
        }
    }
}
