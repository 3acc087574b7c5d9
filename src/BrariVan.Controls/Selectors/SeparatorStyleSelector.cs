/*
 * Picks a style for each item in an items control: separators get one style, every other item gets
 * another, and when the chosen style is null the base StyleSelector's result is returned instead.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.Selectors {
    public class SeparatorStyleSelector : StyleSelector {
        public SeparatorStyleSelector() {
            Styles = new SeparatorStyleSelectorStyles();
        }

        public SeparatorStyleSelectorStyles Styles {
            get;
            set;
        }

        public override Style SelectStyle(object item, DependencyObject container) {
            var selectedStyle = item is Separator ? Styles.SeparatorStyle : Styles.DefaultStyle;

            return selectedStyle ?? base.SelectStyle(item, container);
        }
    }
}
