using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Represents a permission to access specific setting.
    /// </summary>
    public class SettingPresentPermission : Permission<string>
    {
        /// <summary>
        /// Initializes instance from setting name which should present.
        /// </summary>
        /// <param name="settingName">Setting name.</param>
        public SettingPresentPermission(string settingName)
            : base(key: settingName)
        { }

        /// <inheritdoc />
        protected override BasePrerequisite ConvertToProviderKey() => ProviderKey;

        /// <summary>
        /// Private constructor with no setting name. It is used only to build the shared
        /// ProviderKey instance.
        /// </summary>
        private SettingPresentPermission()
        { }

        /// <summary>
        /// Provider key.
        /// </summary>
        public static readonly SettingPresentPermission ProviderKey = new SettingPresentPermission();
    }
}
