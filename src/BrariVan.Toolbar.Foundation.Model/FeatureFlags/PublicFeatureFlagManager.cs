/*
 * Binds the flag manager to a user: Initialize(userName) hands the name to the public service
 * client and then runs the base initialization. A repeated call with the same name after
 * initialization does nothing, while a different name runs the fetch again.
 */
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using IToolbarContextWriter = BrariVan.Toolbar.Foundation.ToolbarContext.IToolbarContextWriter;

namespace BrariVan.Toolbar.Foundation.Model.FeatureFlags
{
  [ManualRegistration]
  sealed class PublicFeatureFlagManager : FeatureFlagManagerBase, IPublicFeatureFlagManager
  {
    private static ILog Log = LogManager.GetLogger<PublicFeatureFlagManager>();

    private readonly IPublicFeatureFlagServiceClient _publicFeatureFlagServiceClient;
    private string _supposedUserName;

    public PublicFeatureFlagManager(
      IPublicFeatureFlagServiceClient featureFlagServiceClient,
      IToolbarContext toolbarContext,
      IToolbarContextWriter toolbarContextWriter)
      : base(featureFlagServiceClient, toolbarContext, toolbarContextWriter, Log)
    {
      _publicFeatureFlagServiceClient = featureFlagServiceClient;
    }

    public async Task Initialize(string userName)
    {
      // The base completion source is already complete after the first run, so GetFlagValueAsync
      // callers are not held back while a run for a new user name is in progress.
      if (!Initialized || _supposedUserName != userName)
      {
        _supposedUserName = userName;
        _publicFeatureFlagServiceClient.Initialize(userName);
        await Initialize();
      }
    }
  }
}
