namespace GarlaTro.Infrastructure.Properties
{
    /// <summary>
    /// The strings of the infrastructure part that its code reads.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Logged with the url when the browser could not be started for it.
        /// </summary>
        internal static string UrlBrowseErrorLogMessage
        {
            get { return "Could not browse the url {0}."; }
        }

        /// <summary>
        /// Title of the message box that tells the user printing failed.
        /// </summary>
        internal static string PrintingErrorTitle
        {
            get { return "Printing failed"; }
        }
    }
}
