/*
 * Result of one installation: its status, full or patch type, package URI, error message and
 * exception, start time and duration, and download and package-installation statistics.
 */
using System;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation.Model.Installation;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public interface IInstallationReport
    {
        InstallationStatus InstallationStatus { get; }

        InstallationType InstallationType { get; }

        Uri PackageUri { get; }

        string ErrorMessage { get; }

        DateTimeOffset InstallationStartTime { get; }

        Exception Exception { get; }

        TimeSpan InstallationDuration { get; }

        /// <summary>
        /// Unlike the other members, this property and the next one have setters, so they can be
        /// filled in after the report is built.
        /// </summary>
        IDownloadStatistics DownloadStatistics { get; set; }

        IPackageInstallationStatistics PackageInstallationStatistics { get; set; }
    }
}
