using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IProtectFocus: pages may take the focus.
    /// </summary>
    public class ProtectFocus : IProtectFocus
    {
        public void AllowFocusChange(ref bool pfAllow)
        {
            pfAllow = true;
        }
    }
}
