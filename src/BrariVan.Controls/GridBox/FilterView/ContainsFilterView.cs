/*
 * Text filter that keeps the bound AppliedFilter separate from the EditingFilter the user types
 * into. Opening copies the applied text into the editor. Applying copies it back and reports a
 * change only when the text differs, so applying without edits closes the popup without raising
 * filter-changed.
 */
using System.Windows;
using System.Windows.Input;

namespace BrariVan.Controls.GridBox.FilterView
{
    public class ContainsFilterView : BaseFilterView
    {
        public static readonly DependencyProperty AppliedFilterProperty =
            DependencyProperty.Register("AppliedFilter", typeof (string),
                typeof (ContainsFilterView),
                new FrameworkPropertyMetadata(string.Empty){
                    BindsTwoWayByDefault = true
                });

        public static readonly DependencyProperty EditingFilterProperty =
            DependencyProperty.Register("EditingFilter", typeof (string),
                typeof (ContainsFilterView),
                new FrameworkPropertyMetadata(string.Empty){BindsTwoWayByDefault = true});

        static ContainsFilterView()
        {
            DefaultStyleKeyProperty
                .OverrideMetadata(typeof (ContainsFilterView),
                    new FrameworkPropertyMetadata(typeof (ContainsFilterView)));
        }

        public string EditingFilter
        {
            get { return (string) GetValue(EditingFilterProperty); }
            set { SetValue(EditingFilterProperty, value); }
        }

        public string AppliedFilter
        {
            get { return (string) GetValue(AppliedFilterProperty); }
            set { SetValue(AppliedFilterProperty, value); }
        }

        protected override bool ApplyFilterOverride()
        {
            // Plain string equality: "abc" against "abc" returns false and commits nothing, while
            // "abc" against "abd" commits and returns true.
            if (AppliedFilter != EditingFilter)
            {
                AppliedFilter = EditingFilter;
                return true;
            }

            return false;
        }

        protected override void OnOpened(object sender, ExecutedRoutedEventArgs e)
        {
            // Resetting on every opening means text typed and then cancelled does not survive to
            // the next opening.
            EditingFilter = AppliedFilter;
        }

        protected override void OnFilterCanBeApplied(object sender, CanExecuteRoutedEventArgs e)
        {
            // Null or empty edited text disables apply, so applying through this view can never
            // set an empty filter.
            e.CanExecute = !string.IsNullOrEmpty(EditingFilter);
        }
    }
}
