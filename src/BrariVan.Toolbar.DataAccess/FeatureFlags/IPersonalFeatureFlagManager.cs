/*
 * Personal flag manager that needs Initialize and can refresh its flags.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{

    public interface IPersonalFeatureFlagManager : IFeatureFlagManager
    {
        Task Initialize();

        Task UpdateFeatureFlags();
    }
}
