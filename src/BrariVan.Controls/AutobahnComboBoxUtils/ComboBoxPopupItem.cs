/*
 * Pairs a source value with the rich text shown for it in the popup list. ToString yields the
 * plain text, or an empty string when Text is null.
 */
using BrariVan.Common;
using BrariVan.Controls.AutobahnComboBoxUtils.RichView;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using BrariVan.Controls.AutobahnComboBoxUtils.Utils;

namespace BrariVan.Controls.AutobahnComboBoxUtils
{
    public class ComboBoxPopupItem
        : ISelectablePopupItem
    {
        public ComboBoxPopupItem(object originalValue, RichText text)
        {
            OriginalValue = originalValue;
            Text = text;
        }

        /// <summary>
        /// DefaultCommitValueStrategy returns this value when Enter is pressed on this item.
        /// </summary>
        public object OriginalValue { get; private set; }

        public RichText Text { get; private set; }

        public override string ToString()
        {
            if (Text != null)
            {
                return Text.GetText();
            }

            return string.Empty;
        }
    }
}
