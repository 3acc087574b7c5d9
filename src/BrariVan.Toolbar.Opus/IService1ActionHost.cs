using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Opus
{
    /// <summary>
    /// IService1 action host definition. 
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    internal interface IService1ActionHost
    {
        [Action("BrariVan.Toolbar.Opus.Query.1")]
        Task<IntentActionsMessage1> Query1(IntentMessage1 message, IInvocationContext invocationContext);

        [Action("BrariVan.Toolbar.Opus.Invoke.1")]
        Task<InvocationResultMessage1> Invoke1(InvocationContextMessage1 message, IInvocationContext invocationContext);
    }
}
