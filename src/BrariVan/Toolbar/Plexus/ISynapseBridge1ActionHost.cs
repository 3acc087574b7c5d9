using System;  
using System.CodeDom.Compiler;  
using System.Threading.Tasks;  
using BrariVan.Synapse.Client;
  
namespace BrariVan.Toolbar.Plexus  
{  
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]  
    public interface ISynapseBridge1ActionHost  
    {  
        [Action("BrariVan.Toolbar.LaunchApplication.4")]
		Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage2> LaunchApplication4(BrariVan.Toolbar.ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext); 
    }  
}  
