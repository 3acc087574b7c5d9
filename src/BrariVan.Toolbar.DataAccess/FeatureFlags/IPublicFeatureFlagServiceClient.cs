/*
 * Public flag client, initialized with a supposed user name.
 */
namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public interface IPublicFeatureFlagServiceClient : IFeatureFlagServiceClientBase
    {
        void Initialize( string supposedUser );
    }
}
