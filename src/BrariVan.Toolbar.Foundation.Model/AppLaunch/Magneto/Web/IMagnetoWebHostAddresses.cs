/*
 * Supplies the Magneto host address and the address used for callbacks to it.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    public interface IMagnetoWebHostAddresses
    {
        string GetMagnetoHostAddress();

        string GetCallbackForMagnetoHostAddress();
    }
}
