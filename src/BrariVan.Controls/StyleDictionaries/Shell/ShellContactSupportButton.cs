/*
 * Exposes the plain string key under which the contact support style is looked up.
 */
namespace BrariVan.Controls.StyleDictionaries.Shell
{
    public static class ShellContactSupportButton
    {
        public static readonly string ContactSupportStyleKey = "ContactSupportStyle";
    }
}
