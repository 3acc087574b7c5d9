namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionDrawer : ShapeIcon
    {
        static ActionDrawer()
        {
            // The default style comes from resources under this key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionDrawer), new FrameworkPropertyMetadata(CommonIcons.ActionDrawerIconKey));
        }
    }
}
