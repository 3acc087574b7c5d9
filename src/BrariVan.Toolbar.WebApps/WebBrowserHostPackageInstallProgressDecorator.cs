/*
 * Wraps another progress reporter and forwards host-install progress to it as the matching
 * Foundation.Model.ProgressStatus value. Report translates the checking, downloading, installing
 * and loading steps. Other steps are dropped, and any exception raised while reporting is caught
 * and logged as a warning, so it does not reach the caller.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.WebApps
{
    internal sealed class WebBrowserHostPackageInstallProgressDecorator : IProgress<IProgressStatus>
    {
        private readonly IProgress<IProgressStatus> _progress;
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostPackageInstallProgressDecorator>();

        public WebBrowserHostPackageInstallProgressDecorator(IProgress<IProgressStatus> progress)
        {
            _progress = progress;
        }

        public void Report(IProgressStatus value)
        {
            try
            {
                // A null value also ends in the catch below, since CurrentStep is read inside the
                // try.
                switch (value.CurrentStep)
                {
                    case ProgressStep.CheckingForHostUpdate:
                        _progress.Report(Foundation.Model.ProgressStatus.CheckingForHostUpdate);
                        break;
                    case ProgressStep.DownloadingHost:
                        // A download step without a percentage is dropped rather than reported
                        // with a default value.
                        if (value.ProgressPercentage != null)
                        {
                            _progress.Report(Foundation.Model.ProgressStatus.DownloadingHost(value.ProgressPercentage.Value));
                        }
                        break;
                    case ProgressStep.InstallingHost:
                        _progress.Report(Foundation.Model.ProgressStatus.InstallingHost);
                        break;
                    case ProgressStep.LoadingHost:
                        _progress.Report(Foundation.Model.ProgressStatus.LoadingHost);
                        break;
                }
            }
            catch (Exception e)
            {
                Log.WarnFormat("Exception happened during progress reporting", e);
            }
        }
    }
}
