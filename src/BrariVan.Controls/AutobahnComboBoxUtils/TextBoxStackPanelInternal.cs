/*
 * Lays out two overlapping children and requires at least two. The first child spans the full
 * width at its desired height. The second starts 2 units before the first child's desired width,
 * so a text child 120 wide puts the button at x 118.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.AutobahnComboBoxUtils
{
    class TextBoxStackPanelInternal : StackPanel
    {
        #region Methods

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var text = Children[0];
            var button = Children[1];
            text.Arrange(new Rect(0, 0, arrangeSize.Width, text.DesiredSize.Height));
            button.Arrange(new Rect(text.DesiredSize.Width - 2, 0, button.DesiredSize.Width, button.DesiredSize.Height));
            return arrangeSize;
        }

        #endregion Methods
    }
}
