using System.Diagnostics;
using System.Globalization;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal class MagnetoWebHostAddresses : IMagnetoWebHostAddresses
    {
        public string GetMagnetoHostAddress()
        {
            return string.Format(CultureInfo.InvariantCulture, "net.pipe://autobahn/toolbar/{0}/magnetoweb", Process.GetCurrentProcess().Id).ToLowerInvariant();
        }

        public string GetCallbackForMagnetoHostAddress()
        {
            return GetMagnetoHostAddress() + "/callback";
        }
    }
}
