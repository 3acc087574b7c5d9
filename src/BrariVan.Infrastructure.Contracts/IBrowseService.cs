namespace BrariVan.Infrastructure.Contracts
{
    /// <summary>
    /// Represents navigator.
    /// </summary>
    public interface IBrowseService
    {
        /// <summary>
        /// Navigate to web page.
        /// </summary>
        /// <param name="url">Web page url.</param>
        void Browse(string url);

        /// <summary>
        /// Sents a message.
        /// </summary>
        /// <param name="emailAddress">Mailto address.</param>
        void LaunchEmailClient(string emailAddress);
    }
}
