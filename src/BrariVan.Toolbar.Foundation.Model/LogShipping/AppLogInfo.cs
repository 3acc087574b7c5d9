/*
 * Carries what log shipping needs to know about one application: its id, name and log directory,
 * plus an optional override directory and an optional list of LogQuery items. The second
 * constructor takes these values from an IToolbarApp, so the log directory comes from that app's
 * LogDirectory property.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal class AppLogInfo
    {
        public int AppId { get; }
        public string AppName { get; }
        public string LogDirectory { get; }
        public string DirectoryOverride { get; }
        public List<LogQuery> LogQueries { get; }

        public AppLogInfo(int appId, string appName, string logDirectory, string directoryOverride = null, List<LogQuery> logQueries = null)
        {
            AppId = appId;
            AppName = appName;
            LogDirectory = logDirectory;
            DirectoryOverride = directoryOverride;
            LogQueries = logQueries;
        }

        /// <summary>
        /// Reads AppId, Name and LogDirectory from app, so app must not be null; TargetDirectory is
        /// stored as DirectoryOverride.
        /// </summary>
        public AppLogInfo(IToolbarApp app, string TargetDirectory = null, List<LogQuery> logQueries = null) :
            this(app.AppId, app.Name, app.LogDirectory, TargetDirectory, logQueries)
        {
        }

        /// <summary>
        /// Returns only AppName, which may be null when the first constructor was given null.
        /// </summary>
        public override string ToString()
        {
            return AppName;
        }
    }
}
