/*
 * Provides bulk check-state helpers over ICheckableItem sequences. Each helper first drops
 * SeparatorCheckableItem entries, so separators are never counted or changed.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Controls
{
    public static class CheckableItemsExtension
    {
        /// <summary>
        /// On an empty sequence, or one holding only separators, All returns true, so both
        /// AreAllChecked and AreAllUnchecked report true.
        /// </summary>
        public static bool AreAllChecked(this IEnumerable<ICheckableItem> items)
        {
            return items.SkipSeparators().All(i => i.IsChecked);
        }

        public static bool AreAllUnchecked(this IEnumerable<ICheckableItem> items)
        {
            return items.SkipSeparators().All(i => !i.IsChecked);
        }

        public static void CheckAll(this IEnumerable<ICheckableItem> items)
        {
            foreach(var item in items.SkipSeparators())
            {
                item.IsChecked = true;
            }
        }

        public static void UncheckAll(this IEnumerable<ICheckableItem> items)
        {
            foreach(var item in items.SkipSeparators())
            {
                item.IsChecked = false;
            }
        }

        public static IEnumerable<ICheckableItem> SkipSeparators(this IEnumerable<ICheckableItem> items)
        {
            return items.Where(x => !(x is SeparatorCheckableItem));
        }
    }
}
