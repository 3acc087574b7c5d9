using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Represents a prerequisite to access to specific setting.
    /// </summary>
    /// <typeparam name="T">Type of setting value.</typeparam>
    [Serializable]
    [ImmutableObject(true)]
    public sealed class SettingsPrerequisite<T> : KeyedPrerequisite<BaseSettingsKey<T>, ISettings<T>>
    {
        /// <summary>
        /// Throws on a null key, because AcceptCore dereferences the key's converter prerequisite.
        /// </summary>
        public SettingsPrerequisite(BaseSettingsKey<T> key)
            : base(key: key)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
        }

        /// <inheritdoc />
        protected override BasePrerequisite ConvertToProviderKey() => ProviderSettingsPrerequisite.ProviderKey;

        /// <inheritdoc />
        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            // The base visit comes first, then the converter prerequisite, so the converter is
            // recorded as a dependency.
            base.AcceptCore(visitor: visitor);
            Key.ConverterPrerequisite.Accept(visitor: visitor);
        }
    }
}
