/*
 * Delegate type for handlers that are told another instance of the application has started.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    public delegate void StartupNextInstanceEventHandler(object sender, StartupNextInstanceEventArgs e);
}
