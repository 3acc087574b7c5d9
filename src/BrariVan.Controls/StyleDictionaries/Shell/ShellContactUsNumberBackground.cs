/*
 * Exposes the plain string key for the contact-us number background image.
 */
namespace BrariVan.Controls.StyleDictionaries.Shell
{
    public static class ShellContactUsNumberBackground
    {
        public static readonly string ContactUsNumberBackgroundImageKey = "ContactUsNumberBackgroundImage";
    }
}
