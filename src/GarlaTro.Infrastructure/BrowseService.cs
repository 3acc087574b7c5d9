/*
 * Opens URLs and mailto links with the system's default handler, off the caller's thread. Browse
 * and LaunchEmailClient silently ignore null or empty input. Otherwise they queue OpenLink on the
 * injected TaskFactory and return before the handler starts. A Win32Exception from Process.Start
 * is logged, not rethrown.
 */
namespace GarlaTro.Infrastructure
{
    #region Using Directives

    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading.Tasks;

    using Common.Logging;

    using BrariVan.Common;
    using BrariVan.Infrastructure.Contracts;

    using GarlaTro.Infrastructure.Properties;

    #endregion

    /// <summary>
    ///   Browses remote URLs
    /// </summary>
    internal sealed class BrowseService : IBrowseService
    {
        #region Static Fields

        /// <summary>
        /// All logging in this class goes to the shared "GarlaTro" logger, not a per-type one.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

        #endregion

        #region Fields

        /// <summary>
        /// Both public methods queue their work here, so this factory's scheduler decides where
        /// Process.Start runs.
        /// </summary>
        private readonly TaskFactory _taskFactory;

        #endregion

        #region Constructors and Destructors

        public BrowseService(TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

            this._taskFactory = taskFactory;
        }

        #endregion

        #region Implementation of IBrowseService

        public void Browse(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // The task is neither kept nor awaited; the call returns once the work is queued.
                this._taskFactory.StartNew(() => OpenLink(url));
            }
        }

        public void LaunchEmailClient(string emailAddress)
        {
            if (!string.IsNullOrEmpty(emailAddress))
            {
                this._taskFactory.StartNew(() => OpenLink(GetEmailLink(emailAddress)));
            }
        }

        #endregion

        #region Methods

        private static void OpenLink(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Win32Exception)
            {
                // The message format comes from resources, with the URL as its only argument.
                Logger.ErrorFormat(Resources.UrlBrowseErrorLogMessage, url);
            }
        }

        private static string GetEmailLink(string emailAddress)
        {
            return "mailto:" + emailAddress;
        }

        #endregion
    }
}
