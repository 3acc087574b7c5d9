using System.CodeDom.Compiler;

#pragma warning disable 0169, 1591

namespace BrariVan.Toolbar
{
    [GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public enum ApplicationLaunchMode1
    {
        Default = 1,
        SingleInstance = 2,
        MultiInstance = 3,
    }

    [GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public enum WorkspaceStatus1
    {
        NotFound = 1,
        Running = 2,
        Unloaded = 3,
    }
}

#pragma warning restore 0169, 1591
