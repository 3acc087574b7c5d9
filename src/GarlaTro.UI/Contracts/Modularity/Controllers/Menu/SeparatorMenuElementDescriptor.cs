/*
 * Marker subclass for a menu separator; it adds nothing to the base.
 */
namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public sealed class SeparatorMenuElementDescriptor : MenuElementDescriptor
    {
    }
}
