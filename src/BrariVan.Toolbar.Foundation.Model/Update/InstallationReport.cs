/*
 * Collects the outcome of one package installation for reporting: package address, installation
 * type, status, error details, start time, elapsed duration and optional download and package
 * statistics. Status starts as Unknown and changes only through SetError or InstallationSuccess.
 * Callers bracket the work with StartMeasureFullInstallDuration and
 * StopMeasureFullInstallDuration, and ToString then formats everything into one log line.
 */
using System;
using System.Diagnostics;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.Installation;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
	internal class InstallationReport : IInstallationReport
	{
		private readonly Uri _packageUri;
		private readonly InstallationType _installationType;
		/// <summary>
		/// Created only by StartMeasureFullInstallDuration; until then it is null, so
		/// InstallationDuration and ToString need the measurement to have started.
		/// </summary>
		private Stopwatch _swFullInstallDuration;
		private DateTimeOffset _installationStartTime;
		private InstallationStatus _status;
		private string _errorMessage = "";
		private Exception _exception;

		public InstallationReport(Uri packageUri, InstallationType installationType)
		{
			if (packageUri == null)
			{
				throw new ArgumentNullException(nameof(packageUri));
			}
			_packageUri = packageUri;
			_installationType = installationType;
			_status = InstallationStatus.Unknown;
		}

		public InstallationStatus InstallationStatus => _status;

		public InstallationType InstallationType => _installationType;

		public Uri PackageUri => _packageUri;

		public string ErrorMessage => _errorMessage;

		public DateTimeOffset InstallationStartTime => _installationStartTime;

		public Exception Exception => _exception;

		public TimeSpan InstallationDuration => _swFullInstallDuration.Elapsed;

		public IDownloadStatistics DownloadStatistics { get; set; }

		public IPackageInstallationStatistics PackageInstallationStatistics { get; set; }

		/// <summary>
		/// Records error text, exception and the given status together; a later InstallationSuccess
		/// call would overwrite the status but keep the error fields.
		/// </summary>
		public void SetError(string errorMessage, Exception ex, InstallationStatus installationStatus)
		{
			_errorMessage = errorMessage;
			_status = installationStatus;
			_exception = ex;
		}

		public void StartMeasureFullInstallDuration()
		{
			// Wall-clock start time is kept separately from the stopwatch, which measures elapsed
			// time.
			_installationStartTime = DateTimeOffset.Now;
			_swFullInstallDuration = Stopwatch.StartNew();
		}

		public void StopMeasureFullInstallDuration()
		{
			_swFullInstallDuration.Stop();
		}

		public void InstallationSuccess()
		{
			_status = InstallationStatus.Success;
		}

		public override string ToString()
		{
			return $"InstallationStatus: {this.InstallationStatus}, InstallationType: {this.InstallationType}, PackageUri: {PackageUri}, ErrorMessage: {ErrorMessage}, InstallationStartTime: {InstallationStartTime.DateTime.ToLogFormat()}, Exception: {Exception}, InstallationDuration: {InstallationDuration.ToMillisecondsString()}ms, DownloadStatistics: {{{DownloadStatistics}}}, PackageInstallationStatistics: {{{PackageInstallationStatistics}}}";
		}
	}
}
