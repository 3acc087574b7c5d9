/*
 * Public flag manager that is initialized for a user name.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public interface IPublicFeatureFlagManager : IFeatureFlagManager
    {
        Task Initialize( string userName );
    }
}
