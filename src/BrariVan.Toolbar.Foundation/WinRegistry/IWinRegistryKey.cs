/*
 * Declares a registry key abstraction for opening and creating subkeys, reading values as strings,
 * writing and deleting values, and listing value names.
 */
using Microsoft.Win32;
namespace BrariVan.Toolbar.Foundation.WinRegistry
{
    public interface IWinRegistryKey
    {
        IWinRegistryKey OpenSubKey(string name);
        IWinRegistryKey CreateSubKey(string name);
        string GetValue(string name);
        string GetDefaultValue();
        void SetValue(string name, object value);
        void DeleteValue(string name);
        string[] GetValueNames();
    }
}
