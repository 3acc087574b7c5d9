/*
 * Reads boolean feature flags by name, synchronously or as a Task, with each call supplying its
 * own default value.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.FeatureFlags
{
    public interface IFeatureFlagManager
    {
        bool Initialized { get; }

        Task<bool> GetFlagValueAsync(string flagName, bool defaultValue);

        bool GetFlagValue(string flagName, bool defaultValue);

        bool GetFlagValueIfInitializedOrDefault(string flagName, bool defaultValue);
    }
}
