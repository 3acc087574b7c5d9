namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Implemented on the subprocess side to signal the creator waiting in ISubProcessCreator.
    /// </summary>
    public interface ISubProcessInitializeMarker
    {
        /// <summary>
        /// Call when initialization has been finished
        /// </summary>
        void MarkAsInitialized();
    }
    
    public static class SubProcessCreationConstants
    {
        /// <summary>
        /// Command-line switch that carries the wait handler to the subprocess; both sides must use
        /// this same name.
        /// </summary>
        public const string WaitHandlerArgumentName = "/WaitHandler";
    }
}
