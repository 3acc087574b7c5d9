namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    /// <summary>
    /// Feature flags of the signed-in user; the public counterpart is IPublicFeatureFlagServiceClient.
    /// </summary>
    public interface IFeatureFlagServiceClient : IFeatureFlagServiceClientBase
    {
    }
}
