/*
 * Declares one async Initialize step that loads interop configuration.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IInteropConfigurationLoader
{
    Task Initialize();
}
