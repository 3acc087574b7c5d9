/*
 * Connects to a named pipe on the local machine within the configured timeout, then sets message
 * read mode, which ConnectionContext needs to find message boundaries.
 */
using System.IO.Pipes;

namespace BrariVan.Synapse.Transport
{
	public class SynapseNamedPipeClientFactory : IClientConnectionFactory
	{
		public IConnection Create(IClientOptions options)
		{
			var stream = new NamedPipeClientStream(".", options.EndPoint, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);

			stream.Connect(options.ConnectionTimeout);
			stream.ReadMode = PipeTransmissionMode.Message;
			return new ConnectionContext(stream);
		}
	}
}
