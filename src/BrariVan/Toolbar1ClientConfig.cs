using System.CodeDom.Compiler;
using BrariVan.Synapse.Client;

namespace BrariVan
{
	/// <summary>
	/// Used to create an instance of IToolbar1Client for invoking operations of the
	/// BrariVan.Toolbar type.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public sealed class Toolbar1ClientConfig : ClientConfig<IToolbar1Client, Toolbar1ClientConfig>
	{
		/// <summary>
		/// Creates a ClientConfig of the given type using the given action host as the container
		/// for handling the receipt of events.
		/// </summary>
		/// <param name="actionHost">Provides methods that are invoked when an event is received.
		/// Null is permitted if a proxy is used.</param>
		public Toolbar1ClientConfig(IToolbar1ActionHost actionHost) : base(actionHost)
		{
		}

		/// <summary>Creates a client config of the given type using the given options.</summary>
		/// <param name="clientOptions">Options that determine the behavior of requests made of
		/// the resulting client.</param>
		internal Toolbar1ClientConfig(ClientOptions clientOptions) : base(clientOptions)
		{
		}
	}
}
