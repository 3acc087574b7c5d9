namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionChatOutlineSmall : ShapeIcon
    {
        static ActionChatOutlineSmall()
        {
            // The style registered under this key supplies the icon's default look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionChatOutlineSmall), new FrameworkPropertyMetadata(CommonIcons.ActionChatOutlineSmallIconKey));
        }
    }
}
