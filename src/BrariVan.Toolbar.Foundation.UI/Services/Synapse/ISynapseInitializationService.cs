/*
 * Asynchronously initializes the Synapse service and also acts as a crash reporter for internal
 * components.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.Synapse
{
    public interface ISynapseInitializationService : IInternalComponentCrashReporter
    {
        Task Initialize();
    }
}
