/*
 * Maps a window id object to a WindowKey.
 */
namespace BrariVan.Shell.Contracts
{
    public interface IWindowKeyProvider
    {
        WindowKey GetWindowKey(object windowId);
    }
}
