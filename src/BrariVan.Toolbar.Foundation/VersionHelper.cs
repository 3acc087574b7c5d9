using System.Linq;

namespace BrariVan.Toolbar.Foundation
{
    public static class VersionHelper
    {
        //Sometimes a 5th part of version used (99999.34.3.121345.1) path has to be removed before saving tp manifest because client side use 4 path version format
        public static string NormalizeVersion(this string versionString)
        {
            // Only the first four parts are kept, e.g. "99999.34.3.121345.1" becomes
            // "99999.34.3.121345"; shorter versions are left unchanged.
            var parts = versionString.Split('.');
            return string.Join(".", parts.Take(4));
        }
    }
}
