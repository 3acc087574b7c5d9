/*
 * Feature-flag manager built on the personal service client. It adds no behaviour and passes its
 * own static logger, so base-class messages are logged under this type.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    [ManualRegistration]
    public sealed class PersonalFeatureFlagManager : FeatureFlagManagerBase,
        IPersonalFeatureFlagManager
    {
        private static ILog Log = LogManager.GetLogger<PersonalFeatureFlagManager>();

        public PersonalFeatureFlagManager(IFeatureFlagServiceClient featureFlagServiceClient, IToolbarContext toolbarContext, IToolbarContextWriter toolbarContextWriter) : base(featureFlagServiceClient, toolbarContext, toolbarContextWriter, Log)
        {
        }
    }
}
