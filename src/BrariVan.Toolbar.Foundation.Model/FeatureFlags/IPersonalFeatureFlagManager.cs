/*
 * Adds asynchronous Initialize and UpdateFeatureFlags calls to the feature flag reader.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.FeatureFlags
{
    public interface IPersonalFeatureFlagManager : IFeatureFlagManager
    {
        Task Initialize();

        Task UpdateFeatureFlags();
    }
}
