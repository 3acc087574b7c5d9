/*
 * Whether a feature flag set is personal or public.
 */
namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public enum FeatureFlagType
    { 
        Personal,
        Public
    }
}
