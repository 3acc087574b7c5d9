namespace BrariVan.Common
{
    /// <summary>
    /// How an event is raised by <see cref="EventHandlerExtensions"/>.
    /// </summary>
    public enum RaisingMode
    {
        /// <summary>The handlers are called as the event calls them; a handler's exception stops the rest.</summary>
        Normal,

        /// <summary>Each handler is called on its own, and its exception goes to the suppressed policy.</summary>
        Safe,

        /// <summary>As <see cref="Safe"/>, with the last subscribed handler called first.</summary>
        SafeInverse,
    }
}
