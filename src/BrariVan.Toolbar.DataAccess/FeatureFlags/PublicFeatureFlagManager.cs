/*
 * Feature-flag manager for the public service client that ties initialization to a user name.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    [ManualRegistration]
    internal sealed class PublicFeatureFlagManager : FeatureFlagManagerBase,
        IPublicFeatureFlagManager
    {
        private static ILog Log = LogManager.GetLogger<PublicFeatureFlagManager>();

        private readonly IPublicFeatureFlagServiceClient _publicFeatureFlagServiceClient;
        private string _supposedUserName;

        public PublicFeatureFlagManager(IPublicFeatureFlagServiceClient featureFlagServiceClient, IToolbarContext toolbarContext, IToolbarContextWriter toolbarContextWriter) : base(featureFlagServiceClient, toolbarContext, toolbarContextWriter, Log)
        {
            _publicFeatureFlagServiceClient = featureFlagServiceClient;
        }

        public async Task Initialize(string userName)
        {
            // Skips the work only when initialization has finished for the same name. A different
            // name, including a change to or from null, re-initializes the client and fetches
            // flags again.
            if (Initialized && _supposedUserName == userName)
            {
                return;
            }

            _supposedUserName = userName;

            // The client is given the name before the base Initialize sends any request.
            _publicFeatureFlagServiceClient.Initialize(userName);

            await Initialize();
        }
    }
}
