/*
 * Returns the automation port as a nullable int, so callers must handle null.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    public interface IElectronApplicationSettingsProvider
    {
        int? GetAutomationPort();
    }
}
