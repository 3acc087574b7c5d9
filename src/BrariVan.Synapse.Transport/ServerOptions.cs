/*
 * Holds a server's pipe endpoint name and listening pool size; the constants are defaults that
 * callers pass in explicitly.
 */
namespace BrariVan.Synapse.Transport
{
	public class ServerOptions: IServerOptions
	{
		public const int    DefaultListeningPoolSize = 16;
		public const string DefaultEndPoint          = "brarivan.Synapse";

		public ServerOptions(string endPoint, int listeningPoolSize)
		{
			EndPoint          = endPoint;
			ListeningPoolSize = listeningPoolSize;
		}

		public string EndPoint { get; private set; }

		public int ListeningPoolSize { get; private set; }
	}
}
