/*
 * Answers the Magneto prerequisite request with RemoteViewsAvailable. Its constructor takes four
 * warm-uppers and a connection flag, so all of these must exist before it is built; the
 * constructor itself only logs that initialization completed.
 */
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Magneto.RemoteTabs.Host.Automation;
using GarlaTro.Magneto.RemoteTabs.Host.Implementation;
using GarlaTro.Magneto.UI;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class InitializationCompletedPrerequisiteProvider : IPrerequisiteProvider<MagnetoPrerequisites>
    {
        private static readonly ILog Logger = LogManager.GetLogger<InitializationCompletedPrerequisiteProvider>();

        public InitializationCompletedPrerequisiteProvider(WorkspaceServiceWarmUpper workspaceServiceWarmUpper,
            RemoteViewsHostServiceWarmUpper remoteViewsHostServiceWarmUpper,
            RemoteViewNotificationServiceWarmUpper remoteViewNotificationServiceWarmUpper, WorkspaceAutomationServiceWarmUpper workspaceAutomationServiceWarmUpper, bool missionControlConnected)
        {
            // This line is written each time an instance is constructed.
            Logger.InfoFormat("Initialization completed");
        }

        public Task<MagnetoPrerequisites> GetValueAsync(IPrerequisite prerequisite)
        {
            // The prerequisite argument is not inspected, so every request gets the same value.
            return ThreadingExtensions.FromValue(MagnetoPrerequisites.RemoteViewsAvailable);
        }
    }
}
