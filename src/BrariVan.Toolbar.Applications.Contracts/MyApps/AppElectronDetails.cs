/*
 * Carries one immutable Electron version alias string for an app, set at construction.
 */
namespace BrariVan.Toolbar.Applications.Contracts.MyApps
{
    public sealed class AppElectronDetails
    {
        public AppElectronDetails(string electronVersionAlias)
        {
            this.ElectronVersionAlias = electronVersionAlias;
        }

        public string ElectronVersionAlias { get; }
    }
}
