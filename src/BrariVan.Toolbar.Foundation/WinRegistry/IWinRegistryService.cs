/*
 * Declares ways of opening registry keys by path, through a user-level method or under a given
 * base RegistryKey, with writable defaulting to false.
 */
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.WinRegistry
{
    public interface IWinRegistryService
    {
        IWinRegistryKey OpenUserRegistryKey(string key, bool writable = false);
        IWinRegistryKey OpenRegistryKey(RegistryKey baseRegistryKey, string key, bool writable = false);
    }
}
