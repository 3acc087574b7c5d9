/*
 * Exception raised for a failed installation that carries the installation report alongside the
 * message and inner exception; the constructor rejects a null report, so InstallationStatistics is
 * never null.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
	public class InstallationException : Exception
	{
		private readonly IInstallationReport _installationStatistics;

		public InstallationException(string message, Exception inner, IInstallationReport installationStatistics) : base(message, inner)
		{
			if (installationStatistics == null)
			{
				throw new ArgumentNullException(nameof(installationStatistics));
			}
			_installationStatistics = installationStatistics;
		}

		public IInstallationReport InstallationStatistics => _installationStatistics;
	}
}
