/*
 * Copies the checked items of a CheckedListBoxFilter into a CheckedListBoxFilterLayout as strings,
 * and hands stored strings back to the control. GetLayout turns each selected item into text,
 * using the control's converter when one is set and TypeConversion otherwise. SetLayout passes the
 * stored texts to SelectItems.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using BrariVan.Controls.Serialization.Protocols;
using BrariVan.Controls.GridBox;
using BrariVan.Common;

namespace BrariVan.Controls.Serialization.GridBox
{
    /// <summary>
    /// Configuration mediator for <see cref="GridBox.CheckedListBoxFilter"/>.
    /// </summary>
    internal class CheckedListBoxFilterMediator : IControlLayoutMediator
    {
        public void GetLayout(DependencyObject instance, ISerializableLayout layout)
        {
            Guard.ArgumentIsNotNull(instance, nameof(instance));
            Guard.ArgumentIsNotNull(layout, nameof(layout));

            var target = (CheckedListBoxFilter)instance;
            var myLayout = (CheckedListBoxFilterLayout)layout;

            // Reset the getter layout
            myLayout.Reset();

            if (target.SelectedItems != null && !target.IsEmpty)
            {
                Func<object, string> convertFunc;
                var itemConverter = target.ItemConverter;
                if (itemConverter != null)
                {
                    var converterParameter = target.ItemConverterParameter;
                    {
                        // The invariant culture is used, so the saved text does not change with
                        // the user's regional settings.
                        convertFunc = item => (string)itemConverter.Convert(item, typeof(string), converterParameter, CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    convertFunc = TypeConversion.ConvertToString;
                }

                // The query is deferred: items are converted only when the list below enumerates
                // it, which is why that enumeration sits inside the try.
                var texts =
                    from item in target.SelectedItems.Cast<object>()
                    select new { item, stringItem = convertFunc(item) }
                    into a
                    select a.stringItem;

                try
                {
                    myLayout.Items = new List<string>(texts);
                }
                catch (Exception ex)
                {
                    // If any item fails to convert, for example a type TypeConversion does not
                    // support, the whole selection is dropped: the exception is logged and an
                    // empty list is stored instead of a partial one.
                    GarlaTro.UI.Utility.ExceptionLogger.LogError(ex);
                    myLayout.Items = new List<string>();
                }
            }
        }

        public void SetLayout(ISerializableLayout layout, DependencyObject instance)
        {
            Guard.ArgumentIsNotNull(instance, nameof(instance));
            Guard.ArgumentIsNotNull(layout, nameof(layout));

            var target = (CheckedListBoxFilter)instance;
            var myLayout = (CheckedListBoxFilterLayout)layout;

            // Both branches call SelectItems, so an empty layout is still passed to the control
            // rather than leaving it untouched.
            if (myLayout.Items.Count > 0)
            {
                target.SelectItems(myLayout.Items);
            }
            else
            {
                target.SelectItems(Enumerable.Empty<string>());
            }
        }
    }
}
