namespace BrariVan.Common
{
    /// <summary>
    /// Supresses watching events, that are thrown by 
    /// logging mechanism
    /// </summary>
    public static class GlobalLoggingSupression
    {
        /// <summary>
        /// should mechanism supresses flaggs or supress all the events
        /// </summary>
        public static bool Enabled { get; set; }
    }
}
