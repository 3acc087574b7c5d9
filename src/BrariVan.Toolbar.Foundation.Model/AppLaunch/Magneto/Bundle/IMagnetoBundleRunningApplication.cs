/*
 * A running Magneto bundle process that is also an ambassador consumer and a layout setter.
 * Initialize wires it up with its process and its ambassador channels. It can then launch entry
 * points or bring them to the front.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Synapse.Client.Consume;
using BrariVan.Toolbar.Synapse.Client.Provide;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    public interface IMagnetoBundleRunningApplication : IRunningApplication, IMagnetoAmbassadorConsumer, IAmbassadorLayoutSetter
    {
        /// <summary>
        /// Hands over the bundle's process, its ambassador proxy and its WCF ambassador client.
        /// </summary>
        void Initialize(IProcess process, IMagnetoAmbassadorProxy ambassadorProxy, IMagnetoAmbassadorClient wcfAmbassadorClient);

        /// <summary>
        /// Starts an entry point inside this bundle for the given Magneto running application.
        /// </summary>
        Task LaunchEntryPoint(IMagnetoRunningApplication magnetoRunningApplication);

        /// <summary>
        /// Activates an existing entry point instance, found by its instance id.
        /// </summary>
        Task BringEntryPointToFront(string entryPointInstanceId);
    }
}
