/*
 * Adds a Task-returning Initialize, taking a user name, to the flag reader.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.FeatureFlags
{
    public interface IPublicFeatureFlagManager : IFeatureFlagManager
    {
        Task Initialize(string userName);
    }
}
