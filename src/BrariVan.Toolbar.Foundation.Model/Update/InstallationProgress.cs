/*
 * Pairs an installation state with a percentage; setters are private and the percentage is stored
 * as given, with no range check.
 */
namespace BrariVan.Toolbar.Foundation.Model.Update
{
	public class InstallationProgress : IInstallationProgress
	{
		public InstallationProgress(InstallationState installationState, int percentage)
		{
			InstallationState = installationState;
			Percentage = percentage;
		}

		public InstallationState InstallationState { get; private set; }

		public int Percentage { get; private set; }
	}
}
