/*
 * Service1ClientConfig passes either an IService1ActionHost (public) or ClientOptions (internal
 * only) straight to the base ClientConfig and adds nothing of its own.
 */
namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	public sealed class Service1ClientConfig : global::BrariVan.Synapse.Client.ClientConfig<IService1Client, Service1ClientConfig>
	{
		public Service1ClientConfig(IService1ActionHost actionHost)
			: base(actionHost)
		{
		}

		internal Service1ClientConfig(global::BrariVan.Synapse.Client.ClientOptions clientOptions)
			: base(clientOptions)
		{
			
		}
	}
}
