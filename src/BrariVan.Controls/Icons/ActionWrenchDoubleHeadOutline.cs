namespace BrariVan.Controls.Icons
{
    using System.Windows;
    using BrariVan.Controls.StyleDictionaries;

    public sealed class ActionWrenchDoubleHeadOutline : ShapeIcon
    {
        static ActionWrenchDoubleHeadOutline()
        {
            // Each icon needs its own key; sharing one would make icons look identical.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWrenchDoubleHeadOutline), new FrameworkPropertyMetadata(CommonIcons.ActionWrenchDoubleHeadOutlineIconKey));
        }
    }
}
