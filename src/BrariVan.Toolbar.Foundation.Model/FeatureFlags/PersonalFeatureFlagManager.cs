/*
 * Feature flags for the signed-in user. All the behaviour comes from FeatureFlagManagerBase, which
 * receives the service client, the toolbar context and its writer.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using IToolbarContextWriter = BrariVan.Toolbar.Foundation.ToolbarContext.IToolbarContextWriter;

namespace BrariVan.Toolbar.Foundation.Model.FeatureFlags
{
  /// <summary>
  /// Feature flags for the signed-in user, served through the personal feature flag service client.
  /// </summary>
  [ManualRegistration]
  sealed class PersonalFeatureFlagManager : FeatureFlagManagerBase, IPersonalFeatureFlagManager
  {
    /// <summary>
    /// Handed to the base constructor, so the base's log lines appear under this class's logger.
    /// </summary>
    private static ILog Log = LogManager.GetLogger<PersonalFeatureFlagManager>();

    public PersonalFeatureFlagManager(
      IFeatureFlagServiceClient featureFlagServiceClient,
      IToolbarContext toolbarContext,
      IToolbarContextWriter toolbarContextWriter)
      : base(featureFlagServiceClient, toolbarContext, toolbarContextWriter, Log)
    {
    }
  }
}
