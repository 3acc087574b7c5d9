/*
 * Operations on a popup browser chosen by its integer browser id.
 */
namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    public interface ILightweightBrowserAdapter
    {
        void Close(int browserId);
        void MarkAsLoaded(int browserId);
        void Reload(int browserId);
        void OpenSupportContacts(int browserId);
    }
}
