/*
 * Installation progress snapshot: the current state plus an integer percentage.
 */
namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public interface IInstallationProgress
    {
        InstallationState InstallationState { get; }

        int Percentage { get; }
    }
}
