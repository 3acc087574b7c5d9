/*
 * Exposes file and directory paths for the interop broker: server address files for each
 * transport, the working, metadata and log directories, and a lock file and a zip file.
 */
namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IInteropBrokerDirectoryProvider
{
    string WebSocketServerAddressFile  { get; }
	string WebSocketSecureServerAddressFile { get; }
	string NamedPipeServerAddressFile { get; }
    string WorkingDir { get; }
	string MetadataDir { get; }
	string SynapseMetadataDir { get; }
    string MetadataZipFile { get; }       
    string BrokerProcessLockFile { get; }
    string LogDir { get; }
}
