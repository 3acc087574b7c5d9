/*
 * Popup that passes a left-button-up preview on to base handling only when its source is a
 * FrameworkElement that ViewUtilities.IsParentOf links to this popup and is not the root visual
 * hosting the popup content; otherwise the base call is skipped.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVan.Controls.GridBox
{
    public class FilterPopup : System.Windows.Controls.Primitives.Popup
    {
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // rootVisual stays null when the popup has no Visual logical child or that child has
            // no presentation source yet.
            Visual popupRoot = LogicalTreeHelper.GetChildren(this).OfType<Visual>().FirstOrDefault();
            Visual rootVisual = null;

            if (popupRoot != null)
            {
                PresentationSource source = PresentationSource.FromVisual(popupRoot);
                if (source != null)
                {
                    rootVisual = source.RootVisual;
                }
            }

            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
            if (originalSource != null && ViewUtilities.IsParentOf(this, originalSource))
            {
                if (!e.OriginalSource.Equals(rootVisual))
                    base.OnPreviewMouseLeftButtonUp(e);
            }
        }
    }
}
