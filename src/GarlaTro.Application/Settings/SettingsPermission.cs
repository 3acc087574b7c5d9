using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Represents a permission to access specific settings value.
    /// </summary>
    public class SettingsPermission : Permission<BaseSettingsKey<bool>>
    {
        /// <summary>
        /// Initializes instance from settings key.
        /// </summary>
        /// <param name="key">Settings key.</param>
        public SettingsPermission(BaseSettingsKey<bool> key)
            : base(key: key)
        {
        }

        /// <inheritdoc />
        protected override BasePrerequisite ConvertToProviderKey() => ProviderKey;

        /// <inheritdoc />
        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            base.AcceptCore(visitor: visitor);
            // Null only on the shared ProviderKey instance, which has no key to visit.
            if (Key != null)
            {
                Key.ConverterPrerequisite.Accept(visitor: visitor);
            }
        }

        /// <summary>
        /// Keyless instance. It exists only as the static provider key.
        /// </summary>
        private SettingsPermission()
        { }

        /// <summary>
        /// Provider key.
        /// </summary>
        public static readonly SettingsPermission ProviderKey = new SettingsPermission();
    }
}
