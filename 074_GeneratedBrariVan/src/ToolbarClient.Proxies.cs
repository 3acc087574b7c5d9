// The consumed-service proxy interfaces of the toolbar Plexus client, which IToolbarClient
// (BrariVan.Toolbar.PlexusApi.cs) and ToolbarClient's proxies name and no part declares; written in the
// Plexus generated style, each one the per-method proxy interfaces of its service. A proxy whose
// service and messages no part holds yet (Pandora, app lifecycle/metadata, context linkage, app
// registration, alerts display, help) declares no method until they come.
using Plexus.Interop;

namespace Generated.BrariVan
{
    public sealed partial class ToolbarClient
    {
        public interface IPandoraServiceProxy
        {
        }

        public interface IAppLifecycleServiceProxy
        {
        }

        public interface IAppMetadataServiceProxy
        {
        }

        public interface IContextLinkageServiceProxy
        {
        }

        public interface IAppRegistrationServiceProxy
        {
        }

        public interface IAlertsDisplayServiceProxy
        {
        }

        public interface IGracefulShutdownServiceProxy : GracefulShutdownService.IPrepareToShutdownProxy
        {
        }

        public interface IAutobahnHelpServiceProxy
        {
        }
    }
}
