namespace BrariVan.Synapse
{
    /// <summary>
    /// Represents the kinds of events that can happen to an application instance.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public enum EventType1 {
        AppConnected = 1,
        AppDisconnected = 2
    }
}
