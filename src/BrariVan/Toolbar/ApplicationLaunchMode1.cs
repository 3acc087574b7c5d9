namespace BrariVan.Toolbar {
    /// <summary>
    /// Defines the various ways in which an application can be launched by the Toolbar.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public enum ApplicationLaunchMode1 {
        Default = 1,
        SingleInstance = 2,
        MultiInstance = 3
    }
}
