/*
 * Base window key; without overrides, its instances compare by reference.
 */
namespace BrariVan.Shell.Contracts
{
    public class WindowKey
    {}
}
