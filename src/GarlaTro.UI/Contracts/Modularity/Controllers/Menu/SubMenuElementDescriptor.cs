/*
 * Marker subclass for a submenu entry; it adds nothing to the base.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public sealed class SubMenuElementDescriptor : MenuElementDescriptor
    {
    }
}
