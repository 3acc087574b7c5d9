/*
 * Answers whether a named setting has a non-empty value. It asks the repository for that setting
 * as a string, with an empty-string default. An absent setting and one set to an empty string both
 * give false.
 */
namespace GarlaTro.Infrastructure.Settings
{
    using GarlaTro.Application.Contracts.Settings;
    using GarlaTro.Application.Settings;
    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;

    using BrariVan.Common;

    using System.Linq.Expressions;

    internal sealed class SettingPresentPermissionProvider : ISyncKeyedPrerequisiteProvider< string, bool >
    {
        private readonly IPrerequisiteRepository _prerequisiteRepository;

        public SettingPresentPermissionProvider( IPrerequisiteRepository prerequisiteRepository )
        {
            Guard.ArgumentIsNotNull( prerequisiteRepository, () => prerequisiteRepository );

            this._prerequisiteRepository = prerequisiteRepository;
        }

        public bool GetValue( IKeyedPrerequisite< string > prerequisite )
        {
            Guard.ArgumentIsNotNull( prerequisite, () => prerequisite );
            // Only null and empty count as absent, so a value of whitespace still reports true.
            return !string.IsNullOrEmpty( this._prerequisiteRepository.GetValue(
                        new SettingsValuePrerequisite< string >( new StringSettingsKey( prerequisite.Key, string.Empty ) ) ) );
        }
    }
}
