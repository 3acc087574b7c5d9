/*
 * Names of environment variables that carry broker settings: the working and log directories, the
 * websocket ports, and a trusted launcher instance id.
 */
namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
	public static class PlexusEnvironmentVariables
	{
		public const string BrokerWorkingDir         = "PLEXUS_BROKER_WORKING_DIR";
		public const string BrokerLogDir             = "PLEXUS_BROKER_LOG_DIR";
		public const string BrokerWebSocketPort      = "PLEXUS_BROKER_WEBSOCKET_PORT";
		public const string BrokerWebSocketSecurePort = "PLEXUS_BROKER_WEBSOCKETSECURE_PORT";
		public const string TrustedLauncherInstanceId = "PLEXUS_TRUSTED_LAUNCHER_ID";
	}
}
