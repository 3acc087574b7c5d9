/*
 * Preferences manager for layout data stored under "/Toolbar/Magneto/Layout". The constructor
 * builds a file-backed cache repository from the layout cache, archive and updates paths, plus an
 * in-memory cache and a service client. It hands these to the shared base through overridden
 * properties. Validation is delegated to the app key mapping validator, and a roaming flag is read
 * lazily.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using System.IO;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout.LayoutWindows;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    [ManualRegistration]
    class LayoutManager : PreferencesManagerBase, ILayoutManager
    {
        private static readonly ILog Log = LogManager.GetLogger<LayoutManager>();

        private readonly Lazy<Task<bool>> _isRoaming;
        private readonly IAppKeyMappingsValidator _appKeyMappingsValidator;

        private const string MagnetoLayoutEnableRoamingPath = "EnableRoaming";

        internal const string LayoutPreferencePath = "/Toolbar/Magneto/Layout";

        public LayoutManager(
            IPreferencesCacheFactory cacheFactory,
            IPreferenceUpdateBuilder preferenceUpdateBuilder,
            IDateTimeService dateTimeService,
            IToolbarContextWriter toolbarContextWriter,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider, 
            IPreferencesCacheRepositoryFactory cacheRepositoryFactory,
            IPreferencesServiceClientFactory serviceClientFactory,
            IAppKeyMappingsValidator appKeyMappingsValidator, IFeatureFlagManager featureFlagManager
            ) : base(preferenceUpdateBuilder, dateTimeService, Log, toolbarContextWriter, featureFlagManager)
        {
            _appKeyMappingsValidator = appKeyMappingsValidator;

            // These overrides are assigned after the base constructor has run, so the base
            // constructor sees them unset.
            CacheRepository = cacheRepositoryFactory.Create(
                toolbarDirectoriesProvider.GetLayoutCacheFilePath,
                toolbarDirectoriesProvider.GetLayoutArchiveFilePath,
                toolbarDirectoriesProvider.GetLayoutUpdatesFilePath);

            Cache = cacheFactory.Create();
            ServiceClient = serviceClientFactory.Create(LayoutPreferencePath, "LayoutClient");
            // Wrapping the task in Lazy means the roaming setting is read once, on the first call,
            // and every later caller shares that same task.
            _isRoaming = new Lazy<Task<bool>>(GetIsRoaming);
        }

        protected override IPreferencesCacheRepository CacheRepository { get; }
        
        protected override IPreferencesCache Cache { get; }

        protected override IUserPreferencesServiceClient ServiceClient { get; }
        
        protected override bool ForceSaveUpdate => true;

        /// <summary>
        /// Recomputed on every read from local time: a two-digit year, month, day, hour, minute and
        /// second run together as twelve digits after "Startup_".
        /// </summary>
        protected override string StartupFileCopyArchiveSuffix => "Startup_" + DateTime.Now.ToString("yyMMddHHmmss");
        
        protected override string Validate(string key, string value)
        {
            // Returns null when the validator finds no problems, otherwise line-separated
            // messages.
            return _appKeyMappingsValidator.Validate(key, value);
        }

        private Task<bool> GetIsRoaming()
        {
            // Reads the "EnableRoaming" setting through this manager, falling back to false as the
            // given default.
            return GetValueAsync(MagnetoLayoutEnableRoamingPath, defaultValue: false);
        }

        public Task<bool> IsRoamingLayout()
        {
            return _isRoaming.Value;
        }
    }
}
