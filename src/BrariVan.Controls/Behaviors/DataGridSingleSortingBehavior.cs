/*
 * Keeps a DataGrid sorted by one user-chosen column, passes configured default columns along as
 * fallback keys, and exposes the primary key as a bindable SortDescription. OnAttached requires
 * the primary default name, hooks Sorting and Loaded, and builds the default key list once from
 * the four Default* strings. A column click goes through OnSorting, which sorts via
 * SortWithInversedDirection and then writes the view's first key back to SortDescription inside an
 * UpdateSortDescriptionProgrammatically scope. An outside write to SortDescription instead goes
 * through OnSortDescriptionChanged, which applies it via SortByDescription and sets the glyphs of
 * the matching columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrariVan.Common;
using Microsoft.Xaml.Behaviors;
using Common.Logging;

namespace BrariVan.Controls.Behaviors
{
    public class DataGridSingleSortingBehavior : Behavior<DataGrid>
    {
        private static readonly ILog Logger = LogManager.GetLogger("BrariVan.Controls");
        /// <summary>
        /// Fallback direction when a configured direction string is missing or does not parse.
        /// </summary>
        private const ListSortDirection DefaultSortDirection = ListSortDirection.Descending;

        /// <summary>
        /// Per-column direction remembered after each click and handed to SortWithInversedDirection
        /// on the next click; Descending until set.
        /// </summary>
        public static readonly DependencyProperty CurrentSortDirectionProperty =
            DependencyProperty.RegisterAttached("CurrentSortDirection", typeof(ListSortDirection),
                typeof(DataGridColumn), new PropertyMetadata(ListSortDirection.Descending));

        public static readonly DependencyProperty SortDescriptionProperty =
            DependencyProperty.Register("SortDescription", typeof(SortDescription?),
                typeof(DataGridSingleSortingBehavior),
                new PropertyMetadata(OnSortDescriptionChanged));

        /// <summary>
        /// Set only inside an UpdateSortDescriptionProgrammatically scope, so the change callback
        /// ignores writes made by OnSorting.
        /// </summary>
        private bool _updatingSortDescription;

        /// <summary>
        /// Built once at attach time; later changes to the Default* properties are not picked up.
        /// </summary>
        private IList<SortDescription> _defaultSortDescriptions;

        public string DefaultPrimarySortColumnPropertyName { get; set; }

        public string DefaultPrimarySortColumnDirection { get; set; }

        public string DefaultSecondarySortColumnPropertyName { get; set; }

        public string DefaultSecondarySortColumnDirection { get; set; }

        public SortDescription? SortDescription
        {
            get { return (SortDescription?)GetValue(SortDescriptionProperty); }
            set { SetValue(SortDescriptionProperty, value); }
        }

        public IEnumerable<SortDescription> DefaultSortDescriptions => _defaultSortDescriptions;

        protected override void OnAttached()
        {
            base.OnAttached();

            Guard.ArgumentIsNotNull(DefaultPrimarySortColumnPropertyName, nameof(DefaultPrimarySortColumnPropertyName));

            AssociatedObject.Sorting += OnSorting;
            AssociatedObject.Loaded += OnLoaded;

            InitializeDefaultSortng();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Sorting -= OnSorting;
            base.OnDetaching();
        }

        private static void SetCurrentSortDirection(DependencyObject element, ListSortDirection value)
        {
            element.SetValue(CurrentSortDirectionProperty, value);
        }

        private static ListSortDirection GetCurrentSortDirection(DependencyObject element)
        {
            return (ListSortDirection)element.GetValue(CurrentSortDirectionProperty);
        }

        private static void OnSortDescriptionChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var behavior = (DataGridSingleSortingBehavior)dependencyObject;

            if (behavior._updatingSortDescription)
            {
                return;
            }

            // A null value clears every sort key, defaults included, and refreshes; a key with a
            // null PropertyName, or a grid without columns, leaves the current sort as it is.
            var newValue = e.NewValue as SortDescription?;

            if (newValue == null)
            {
                behavior.AssociatedObject.Items.SortDescriptions.Clear();
                behavior.AssociatedObject.Items.Refresh();

                return;
            }

            if (newValue.Value.PropertyName == null)
            {
                return;
            }

            if (!behavior.AssociatedObject.Columns.Any())
            {
                return;
            }

            // Deferring the refresh lets the sort and glyph updates land as one view refresh when
            // the block ends.
            using (behavior.AssociatedObject.Items.DeferRefresh())
            {
                behavior.AssociatedObject.SortByDescription(new[] { newValue.Value }, behavior.DefaultSortDescriptions);

                // Zero or several matching columns are logged rather than rejected; when several
                // match, each one gets the glyph.
                var columns = behavior.AssociatedObject.Columns
                    .Where(c => c.GetSortMemberPath() == newValue.Value.PropertyName).ToArray();

                if (columns.Length == 0)
                {
                  Logger.WarnFormat("No columns that match sort property {0}", newValue.Value.PropertyName);
                }

                if (columns.Length > 1)
                {
                 Logger.WarnFormat("There are several columns that match sort property {0} : display indexes {1}", 
                     newValue.Value.PropertyName, string.Join(", ", columns.Select(x => x.DisplayIndex.ToString())) );
                }

                foreach (var column in columns)
                {
                    column.SortDirection = newValue.Value.Direction;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Acts only when nothing was bound or set; the default is assigned through the
            // property, so the change callback applies it to the grid.
            if (!SortDescription.HasValue)
            {
                SortDescription = GetDefaultSortDescription();
            }
        }

        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            // Any modifier, Ctrl included, cancels the click entirely, so clicking only ever
            // selects a single column.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                e.Handled = true;

                return;
            }

            var sortPropertyName = DataGridExtensions.GetSortMemberPath(e.Column);

            // Left unhandled so the grid's own sorting deals with columns that have no sort path.
            if (string.IsNullOrEmpty(sortPropertyName))
            {
                return;
            }

            using (AssociatedObject.Items.DeferRefresh())
            {
                AssociatedObject.SortWithInversedDirection(e.Column, sortPropertyName, DefaultSortDescriptions,
                    GetCurrentSortDirection(
                        e.Column));
            }

            // A column left unsorted is remembered as Descending.
            SetCurrentSortDirection(e.Column, e.Column.SortDirection ?? ListSortDirection.Descending);

            e.Handled = true;


            // Publishes the primary key for bindings while the guard keeps
            // OnSortDescriptionChanged from re-sorting the grid; an empty key list publishes the
            // default instead.
            using (new UpdateSortDescriptionProgrammatically(this))
            {
                SortDescription =
                    AssociatedObject.Items.SortDescriptions.Any()
                        ? AssociatedObject.Items.SortDescriptions.First()
                        : GetDefaultSortDescription();
            }
        }

        private void InitializeDefaultSortng()
        {
            _defaultSortDescriptions = new List<SortDescription>();
            // Enum.TryParse is case-sensitive here: "Ascending" parses, while "ascending", "asc"
            // or null fall back to Descending.
            if (!Enum.TryParse(DefaultPrimarySortColumnDirection, out ListSortDirection primarySortDirecion))
            {
                primarySortDirecion = DefaultSortDirection;
            }

            _defaultSortDescriptions.Add(new SortDescription(DefaultPrimarySortColumnPropertyName,
                primarySortDirecion));
            // The secondary key is optional and is added only when its name is non-empty.
            if (!string.IsNullOrEmpty(DefaultSecondarySortColumnPropertyName))
            {
                if (!Enum.TryParse(DefaultSecondarySortColumnDirection, out ListSortDirection secondarySortDirecion))
                {
                    secondarySortDirecion = DefaultSortDirection;
                }

                _defaultSortDescriptions.Add(new SortDescription(DefaultSecondarySortColumnPropertyName,
                    secondarySortDirecion));
            }
        }

        /// <summary>
        /// Always the primary column descending, whatever DefaultPrimarySortColumnDirection says.
        /// </summary>
        private SortDescription GetDefaultSortDescription()
        {
            return new SortDescription(DefaultPrimarySortColumnPropertyName, ListSortDirection.Descending);
        }

        /// <summary>
        /// Scope object: the constructor raises the behavior's _updatingSortDescription flag and
        /// Dispose lowers it, so a using block resets the flag even if its body throws.
        /// </summary>
        private class UpdateSortDescriptionProgrammatically : IDisposable
        {
            private readonly DataGridSingleSortingBehavior _behavior;

            public UpdateSortDescriptionProgrammatically(DataGridSingleSortingBehavior behavior)
            {
                Guard.IsNotNull(behavior);

                _behavior = behavior;
                _behavior._updatingSortDescription = true;
            }

            public void Dispose()
            {
                if (_behavior != null)
                {
                    _behavior._updatingSortDescription = false;
                }
            }
        }
    }
}
