/*
 * Creates Windows Update Agent sessions exposed through the IUpdateSession3 COM interop interface.
 */
using WUApiInterop;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    internal interface IUpdateSessionFactory
    {
        IUpdateSession3 CreateUpdateSession();
    }
}
