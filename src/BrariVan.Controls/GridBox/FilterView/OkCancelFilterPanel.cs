/*
 * Owns the three routed commands that BaseFilterView binds: apply, cancel and opened. Executing
 * them from inside a filter view's element tree reaches that view's handlers. The control also
 * exposes four ICommand dependency properties with null defaults; this class only stores them and
 * never reads them.
 */
using System.Windows;
using System.Windows.Input;

namespace BrariVan.Controls.GridBox.FilterView
{
    public sealed class OkCancelFilterPanel : System.Windows.Controls.Control
    {
        /// <summary>
        /// BaseFilterView runs Validate and then ApplyFilterOverride for this command, and its
        /// CanExecute comes from OnFilterCanBeApplied.
        /// </summary>
        public static readonly RoutedCommand ApplyFilterCommand = new RoutedCommand("ApplyFilterCommand", typeof(OkCancelFilterPanel));

        /// <summary>
        /// BaseFilterView handles this only by closing the popup, so uncommitted edits are left in
        /// place until the next opening resets them.
        /// </summary>
        public static readonly RoutedCommand CancelFilterCommand = new RoutedCommand("CancelFilterCommand", typeof(OkCancelFilterPanel));

        /// <summary>
        /// Derived views reset their editing state from the applied values when this runs.
        /// </summary>
        public static readonly RoutedCommand OpenedFilterCommand = new RoutedCommand("OpenedFilterCommand", typeof(OkCancelFilterPanel));

        public static readonly DependencyProperty OkCommandProperty =
            DependencyProperty.Register("OkCommand", typeof (ICommand),
                typeof (OkCancelFilterPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand),
                typeof(OkCancelFilterPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty OpeningCommandProperty =
            DependencyProperty.Register("OpeningCommand", typeof(ICommand),
                typeof(OkCancelFilterPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty ClosingCommandProperty =
            DependencyProperty.Register("ClosingCommand", typeof(ICommand),
                typeof(OkCancelFilterPanel), new PropertyMetadata(null));

        static OkCancelFilterPanel()
        {
            DefaultStyleKeyProperty
                .OverrideMetadata(typeof(OkCancelFilterPanel),
                    new FrameworkPropertyMetadata(typeof(OkCancelFilterPanel)));
        }
    
        public ICommand OpeningCommand
        {
            get { return (ICommand) GetValue(OpeningCommandProperty); }
            set { SetValue(OpeningCommandProperty, value); }
        }

        public ICommand ClosingCommand
        {
            get { return (ICommand) GetValue(ClosingCommandProperty); }
            set { SetValue(ClosingCommandProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand) GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }
    }
}
