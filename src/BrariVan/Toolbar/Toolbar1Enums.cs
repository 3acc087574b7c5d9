using System.CodeDom.Compiler;  
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
  
namespace BrariVan.Toolbar  
{  
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]  
    public enum ApplicationLaunchMode1
    {  
	Default = 1,
	SingleInstance = 2,
	MultiInstance = 3,
    }  
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]  
    public enum WorkspaceStatus1
    {  
	NotFound = 1,
	Running = 2,
	Unloaded = 3,
    }  
}
