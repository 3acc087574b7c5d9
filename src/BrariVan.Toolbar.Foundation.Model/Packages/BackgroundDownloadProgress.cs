/*
 * Logs the download progress of one package version in steps of 10 percent. It ignores any report
 * that is not in the download step, has no percentage, or falls between multiples of ten.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages
{
    internal sealed class BackgroundDownloadProgress : System.IProgress<IProgressStatus>
    {
        private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<BackgroundDownloadProgress>();

        private readonly string _appKey;
        private readonly string _version;
        private int _lastUpdatePercentage;


        public BackgroundDownloadProgress(string appKey, string version)
        {
            _appKey = appKey;
            _version = version;
        }

        public void Report(IProgressStatus value)
        {
            if (value.CurrentStep != ProgressStep.Download) { return; }
            if (value.ProgressPercentage == null) { return; }
            if (value.ProgressPercentage.Value % 10 != 0) { return; }
            // Drops a repeat of the last logged step, so 40% reported twice is logged once. The
            // field starts at 0, so a first report of 0% is also skipped.
            if (_lastUpdatePercentage == value.ProgressPercentage.Value) { return; }

            _lastUpdatePercentage = value.ProgressPercentage.Value;

            Log.InfoFormat("Download progress for package {0} version {1}: {2}%", _appKey, _version, value.ProgressPercentage);
        }
    }
}
