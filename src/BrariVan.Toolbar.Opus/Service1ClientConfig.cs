using System.CodeDom.Compiler;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	internal sealed class Service1ClientConfig : ClientConfig<IService1Client, Service1ClientConfig>
	{
		public Service1ClientConfig(IService1ActionHost actionHost) : base(actionHost)
		{
		}
		internal Service1ClientConfig(ClientOptions clientOptions) : base(clientOptions)
		{
		}
	}
}
