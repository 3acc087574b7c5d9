/*
 * Holds string resource keys, at present only StyleKeys.CornerRadius.
 */
namespace BrariVan.Controls.Themes
{
    public class StyleKeys
    {
        public static readonly string CornerRadius = "StyleKeys.CornerRadius";
    }
}
