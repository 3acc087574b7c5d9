namespace BrariVan.Synapse.Client
{
    /// <summary>
    ///     Kind of an action: one response per request, or a stream of responses.
    ///     Main/Action and Streaming/Stream are the names the client code uses for the same two kinds.
    /// </summary>
    public enum ActionKind
    {
        Action = 0,
        Main = Action,
        Stream = 1,
        Streaming = Stream
    }
}
