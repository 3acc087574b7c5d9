using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    [ManualRegistration]
    internal class PreferencesManager : PreferencesManagerBase
    {
        private static readonly ILog Log = LogManager.GetLogger<PreferencesManager>();

        public PreferencesManager(IPreferencesCacheFactory cacheFactory, IPreferenceUpdateBuilder preferenceUpdateBuilder, IDateTimeService dateTimeService, 
            IToolbarContextWriter toolbarContextWriter, IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IPreferencesCacheRepositoryFactory cacheRepositoryFactory, IPreferencesServiceClientFactory serviceClientFactory,
            IFeatureFlagManager featureFlagManager) : base(preferenceUpdateBuilder, dateTimeService, Log, toolbarContextWriter, featureFlagManager)
 {
            // The same path getter is passed for both of the first two cache file arguments, so
            // those two files share one location.
            CacheRepository = cacheRepositoryFactory.Create(toolbarDirectoriesProvider.GetPreferencesCacheFilePath, toolbarDirectoriesProvider.GetPreferencesCacheFilePath, toolbarDirectoriesProvider.GetPreferencesUpdatesFilePath);
            Cache = cacheFactory.Create();
            // Passes an empty string as the first argument together with the client name.
            ServiceClient = serviceClientFactory.Create(string.Empty, "PreferencesClient");
        }

        protected override IPreferencesCacheRepository CacheRepository { get; }
        protected override IPreferencesCache Cache { get; }
        protected override IUserPreferencesServiceClient ServiceClient { get; }
        /// <summary>
        /// False means updates rejected by Validate are not saved.
        /// </summary>
        protected override bool ForceSaveUpdate => false;

        protected override string Validate(string key, string value)
        {
            // Don't save updates for new location of window layout in the production system
            // Due to the instability while testing with Preferences Service on LTEST-controlled devices (DTP-467553),
            // it is decided to restore current version of the toolbar code (master) for the sake of the new version's stability
            if (key.StartsWith("/Toolbar/Magneto/Layout"))
            {
                return  $"Trying to write to '{key}' which is under protected path of '/Toolbar/Magneto/Layout'";
            }
            return null;
        }
    }
}
