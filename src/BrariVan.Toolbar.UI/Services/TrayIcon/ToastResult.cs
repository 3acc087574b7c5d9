/*
 * How a toast ended: the user clicked it, or it closed.
 */
namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
    public enum ToastResult
    {
        Clicked,
        Closed
    }
}
