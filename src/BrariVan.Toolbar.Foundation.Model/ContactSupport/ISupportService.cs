/*
 * Opens support destinations asynchronously: contact details, device self-service, help center and
 * several named portals.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.ContactSupport
{
    public interface ISupportService
    {
        Task OpenContactDetailsAsync();

        Task OpenMyDeviceSelfServiceAsync();

        Task OpenDbSupportPlusAsync();

        Task OpenHelpCenterAsync();

        Task OpenDbUnityWebSsoAsync();

        Task OpenWebSsoSl1EmailAsync();
    }
}
