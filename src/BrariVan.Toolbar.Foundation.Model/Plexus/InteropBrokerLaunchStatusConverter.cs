/*
 * Maps broker launch progress steps to broker-specific statuses. The three metadata checking and
 * import steps report as checking for an update, and download keeps its percentage, using 0 when
 * none is given. Install maps directly, and any other step reports as initializing.
 */
using BrariVan.Toolbar.Synapse;

namespace BrariVan.Toolbar.Foundation.Model.Plexus {
    internal static class InteropBrokerLaunchStatusConverter {
        public static IProgressStatus Convert(IProgressStatus status) {
            switch (status.CurrentStep) {
                case ProgressStep.CheckingForMetadataUpdate:
                case ProgressStep.ImportingSynapseMetadata:
                case ProgressStep.LaunchingInteropMetadataEditor:
                    return ProgressStatus.CheckingFoPlexusBrokerUpdate;
                case ProgressStep.DownloadingMetadataUpdate:
                    return ProgressStatus.DownloadingPlexusBrokerUpdate(status.ProgressPercentage ?? 0);
                case ProgressStep.InstallingMetadataUpdate:
                    return ProgressStatus.InstallingPlexusBrokerUpdate;
                default:
                    return ProgressStatus.InitializingPlexusInteropBroker;
            }
        }
    }
}
