using BrariVan.Toolbar.Applications.Contracts.AppLaunch.CommandLine;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.CommandLine
{
    /// <summary>
    /// Appends the proxy settings to an app's command line parameters in the older form.
    /// </summary>
    public interface ILegacyProxyParametersAppender : ICommandLineParametersAppender
    {
    }
}
