/*
 * Declares the two calls a Service1 action host must serve, each taking an IInvocationContext and
 * completing through a Task: Query1 answers an IntentMessage1 with IntentActionsMessage1, and
 * Invoke1 answers an InvocationContextMessage1 with InvocationResultMessage1.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar.Opus;

namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	public interface IService1ActionHost
	{
		[global::BrariVan.Synapse.Client.ActionAttribute("BrariVan.Toolbar.Opus.Query.1")]		
		System.Threading.Tasks.Task<IntentActionsMessage1> Query1(global::BrariVan.Toolbar.Opus.IntentMessage1 message, global::BrariVan.Synapse.Client.IInvocationContext invocationContext);
		[global::BrariVan.Synapse.Client.ActionAttribute("BrariVan.Toolbar.Opus.Invoke.1")]		
		System.Threading.Tasks.Task<InvocationResultMessage1> Invoke1(global::BrariVan.Toolbar.Opus.InvocationContextMessage1 message, global::BrariVan.Synapse.Client.IInvocationContext invocationContext);
	}
}
