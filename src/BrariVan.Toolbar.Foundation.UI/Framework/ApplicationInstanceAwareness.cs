/*
 * Lists three levels for recognising an application instance: per host, per user session, or none.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    public enum ApplicationInstanceAwareness
    {
        Host,
        UserSession,
        None
    }
}
