/*
 * Callback notified with the new cookie when one changes.
 */
using System.Net;

namespace BrariVan.Toolbar.DataAccess
{
    public interface ICookieChangeListener
    {
        void CookieChanged(Cookie newCookie);
    }
}
