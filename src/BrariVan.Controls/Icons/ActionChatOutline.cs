namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionChatOutline : ShapeIcon
    {
        static ActionChatOutline()
        {
            // Without this key override, the icon falls back to the base ShapeIcon style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionChatOutline), new FrameworkPropertyMetadata(CommonIcons.ActionChatOutlineIconKey));
        }
    }
}
