/*
 * Combo box whose ItemsSource mixes plain items with nested enumerables, and the nested
 * enumerables are treated as groups. Without a search pattern, the completion candidates are the
 * plain items followed by each group, with separators between non-empty sections. With a pattern,
 * every item is matched and the results are flattened into one sorted, de-duplicated list without
 * separators. The completion list is rebuilt whenever ItemsSource changes.
 */
namespace BrariVan.Controls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class GroupComboBox : AutobahnComboBox
    {
        static GroupComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupComboBox),
                new FrameworkPropertyMetadata(typeof(GroupComboBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Rebuilds the completion list on every ItemsSource change, running the refresh inside
            // NoEvents.
            this.AddPropertyChangedHandler(ItemsSourceProperty, (sender, args) => this.NoEvents(() => this.RefreshCompletionList()));
        }

        /// <summary>
        /// Empty sections are removed before separators are emitted, and the counter skips the
        /// separator before the first section. Example: sections [a, b], [], [c] yield a, b,
        /// SeparatorString, c.
        /// </summary>
        protected override IEnumerable<object> GetMatchingCandidates(string pattern)
        {
            var filteredGroups = this.GetFilteredGroups(pattern).Where(i => i.Any());
            var noFirstSeparator = 0;
            foreach (var group in filteredGroups)
            {
                if (noFirstSeparator++ != 0)
                {
                    yield return SeparatorString;
                }

                foreach (var groupItem in group)
                {
                    yield return groupItem;
                }
            }
        }

        /// <summary>
        /// Uses the empty pattern, so it checks the plain items and every group's members rather
        /// than only matches.
        /// </summary>
        protected override bool ContainsInItemsSource(object item)
        {
            if (this.ItemsSource == null)
            {
                return false;
            }

            foreach (var group in this.GetFilteredGroups(string.Empty))
            {
                if (group.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A search produces a single section, so search results never contain separators.
        /// </summary>
        private IEnumerable<IEnumerable<object>> GetFilteredGroups(string pattern)
        {
            var groups = new List<IEnumerable<object>>();
            if (this.DoesUserSearchItems(pattern))
            {
                groups.Add(this.SearchThroughAllItems(pattern));
            }
            else
            {
                groups.Add(this.GetNonGroupItems());
                groups.AddRange(this.GetGroupItems());
            }

            return groups;
        }

        private bool DoesUserSearchItems(string pattern)
        {
            return (!string.IsNullOrEmpty(pattern));
        }

        private IEnumerable<object> SearchThroughAllItems(string pattern)
        {
            var nonGroupItems = this.GetFilteredItems(this.GetNonGroupItems(), pattern);
            var itmesFromGroups =
                this.GetFilteredItems(this.GetGroupItems().SelectMany(i => i), pattern);
            // Distinct removes items that appear both as plain items and in a group, or in two
            // groups; the results are then ordered by their extracted text.
            return nonGroupItems.Concat(itmesFromGroups).Distinct().OrderBy(ExtractText);
        }

        private IEnumerable<object> GetNonGroupItems()
        {
            var itemsSource = this.ItemsSource ?? Enumerable.Empty<object>();
            return itemsSource.Cast<object>().Where(this.IsNotGroupItem);
        }

        private IEnumerable<IEnumerable<object>> GetGroupItems()
        {
            var itemsSource = this.ItemsSource ?? Enumerable.Empty<object>();
            // Each group's members are taken as they are, so callers flatten only one level even
            // when a member is itself an enumerable.
            return itemsSource.Cast<object>().Where(i => !this.IsNotGroupItem(i)).Cast<IEnumerable>().Select(i => i.Cast<object>());
        }

        /// <summary>
        /// Strings are enumerable, so they are excluded explicitly to stay plain items instead of
        /// becoming groups of characters.
        /// </summary>
        private bool IsNotGroupItem(object o)
        {
            return o is string || !(o is IEnumerable);
        }

        private IEnumerable<object> GetFilteredItems(IEnumerable items, string pattern)
        {
            // A null sequence yields an empty result instead of an exception.
            return items == null
                        ? new string[] { }
                        : items.Cast<object>().Where(o => this.Matcher.IsMatch(this.ExtractText(o), pattern));
        }

    }
}
