using BrariVan.Toolbar.Applications.Contracts.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    /// <summary>
    /// Formats inner layout of a Magneto view
    /// </summary>
    internal interface IMagnetoViewInnerLayoutFormatter
    {
        /// <summary>
        /// Builds the serialized inner layout of a Magneto view from its launch message.
        /// </summary>
        string FormatInnerLayout(IMagnetoAppLaunchMessage launchMessage);
    }
}
