namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Marks proxies whose message types are fixed by their type (IActionProxy&lt;,&gt;,
    ///     IStreamingActionProxy&lt;,&gt; and interfaces derived from them).
    /// </summary>
    public interface IStrongTypedActionProxy
    {
    }

    /// <summary>
    ///     Marks a proxy interface bound to one concrete action by its [Action] attribute.
    /// </summary>
    public interface IConcreteActionProxy : IStrongTypedActionProxy
    {
    }
}
