/*
 * Event-type string constants, and the client interface that registers events of these types.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.DataAccess.Analytic.MISService
{
    public static class BespokeMisEvents
    {
        public const string IpcChecks = "ipc-checks";
        public const string CloseApp = "close-app";
        public const string PlexusClientDisconnected = "plexus-client-disconnected";
        public const string DirectProxySwitch = "direct-proxy-switch";
        public const string PlexusInteropInvocation = "interop-invocation";
    }

    /// <summary>
    /// RegisterEvent takes an app name, an event-type string and free-form string parameters; the
    /// string parameter type does not restrict callers to the constants above.
    /// </summary>
    public interface IBespokeMISServiceClient
    {
        void RegisterEvent(string appName, string eventType, Dictionary<string, string> parameters);
    }
}
