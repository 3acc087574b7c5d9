/*
 * Fetches feature flags, optionally conditioned on a modified-since date or ETag, and saves them
 * to or loads them from local storage.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public interface IFeatureFlagServiceClientBase
    {
        Task<FeatureFlagResponse> GetFeatureFlags(DateTimeOffset? modifiedSince = null, string eTag = null);

        Task SaveFeatureFlagLocalStorage(FeatureFlagResponse featureFlagResponse);

        Task<FeatureFlagResponse> LoadFeatureFlagsFromLocalStorageSafe();
    }
}
