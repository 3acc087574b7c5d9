using Autofac;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// The Internet Explorer part's module. Its browser host and WinINet option helper are used
    /// directly (ComWebBrowser.Create, InternetOptionHelper), so it adds only the by-name
    /// registrations of the base module.
    /// </summary>
    public class FoundationInternetExplorerAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
        }
    }
}
