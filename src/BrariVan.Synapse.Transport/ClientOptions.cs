/*
 * Holds the pipe endpoint and connection timeout; the client factory passes the timeout to Connect
 * in milliseconds, so 5000 waits five seconds.
 */
namespace BrariVan.Synapse.Transport
{
	public class ClientOptions: IClientOptions
	{
		public const string DefaultEndPoint = "brarivan.Synapse";

		public const int DefaultConnectionTimeout = 5000;

		public ClientOptions(string endPoint, int connectionTimeout)
		{
			EndPoint          = endPoint;
			ConnectionTimeout = connectionTimeout;
		}

		public string EndPoint { get; private set; }

		public int ConnectionTimeout { get; private set; }
	}
}
