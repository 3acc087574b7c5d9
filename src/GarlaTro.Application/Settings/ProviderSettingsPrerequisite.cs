using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Provides well known prerequisites for settings access.
    /// </summary>
    public static class ProviderSettingsPrerequisite
    {
        /// <summary>
        /// Prerequisite to access to default application settings instance.
        /// </summary>
        public static readonly KeyedPrerequisite<BaseSettingsKey, ISettings> ProviderKey = new KeyedPrerequisite<BaseSettingsKey, ISettings>();
        /// <summary>
        /// Settings value prerequisites resolve their provider through this shared key, whatever
        /// the setting's type.
        /// </summary>
        public static readonly KeyedPrerequisite<BaseSettingsKey, object> ValueProviderKey = new KeyedPrerequisite<BaseSettingsKey, object>();
        /// <summary>
        /// The bool, int and string converter keys share one name and differ only by value type.
        /// The NotEmpty variant has a different name and is used for flag-style arguments.
        /// </summary>
        public static readonly KeyedPrerequisite<string, bool> BoolValueConverterProviderKey = new KeyedPrerequisite<string, bool>("CommandLineSettingsConverter");
        public static readonly KeyedPrerequisite<string, bool> NotEmptyValueToBoolConverterProviderKey = new KeyedPrerequisite<string, bool>("NotEmptyValueToBoolCommandLineSettingsConverter");
        public static readonly KeyedPrerequisite<string, int> IntegerValueConverterProviderKey = new KeyedPrerequisite<string, int>("CommandLineSettingsConverter");
        public static readonly KeyedPrerequisite<string, string> StringValueConverterProviderKey = new KeyedPrerequisite<string, string>("CommandLineSettingsConverter");
    }
}
