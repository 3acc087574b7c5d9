/*
 * Portlet display modes, with Unknown as the default zero value.
 */
namespace BrariVan.Shell.Contracts
{
    public enum PortletMode
    {
        Unknown,
        Normal,
        ReadyForPopOut,
        Windowed
    }
}
