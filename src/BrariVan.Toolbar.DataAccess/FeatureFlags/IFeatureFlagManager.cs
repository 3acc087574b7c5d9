/*
 * Reads boolean feature flags by name, with a fallback default, synchronously or asynchronously,
 * and exposes whether the manager is initialized.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public interface IFeatureFlagManager
    {
        bool Initialized { get; }

        Task<bool> GetFlagValueAsync(string flagName, bool defaultValue);

        bool GetFlagValue(string flagName, bool defaultValue);

        bool GetFlagValueIfInitializedOrDefault(string flagName, bool defaultValue);
    }
}
