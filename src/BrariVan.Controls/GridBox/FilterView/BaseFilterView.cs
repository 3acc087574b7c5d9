/*
 * Base control for grid column filter editors. It binds the apply, cancel and opened routed
 * commands owned by OkCancelFilterPanel to its handlers, and reports back by executing
 * GridBoxFilterControl's close-popup and column-filter-changed commands from this element.
 * Applying runs Validate, then ApplyFilterOverride, then closes the popup, and raises
 * filter-changed only if the override reported a change. Derived views override these hooks to
 * supply validation, the apply-enabled state, the reset on opening and the commit itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVan.Controls.GridBox.FilterView
{
    public class BaseFilterView : Control
    {
        protected BaseFilterView()
        {
            // Apply is the only binding given a CanExecute handler, so derived views can turn the
            // apply command off through OnFilterCanBeApplied.
            CommandBindings.Add(new CommandBinding(OkCancelFilterPanel.ApplyFilterCommand, ApplyFilter, OnFilterCanBeApplied));
            CommandBindings.Add(new CommandBinding(OkCancelFilterPanel.CancelFilterCommand, CancelFilterChanges));
            CommandBindings.Add(new CommandBinding(OkCancelFilterPanel.OpenedFilterCommand, OnOpened));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return is marked handled and is not passed to the base, so its key-down stops
            // bubbling to ancestor handlers; every other key goes through normal processing.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        protected void RaiseCloseCommand()
        {
            // CanExecute is checked first so nothing runs when no ancestor binding accepts the
            // command; Execute then routes it upward from this element.
            if (GridBoxFilterControl.CloseFilterPopupCommand.CanExecute(null, this))
            {
                GridBoxFilterControl.CloseFilterPopupCommand.Execute(null, this);
            }
        }

        protected void RaiseFilterChangedCommand()
        {
            if (GridBoxFilterControl.ColumnFilterChangedCommand.CanExecute(null, this))
            {
                GridBoxFilterControl.ColumnFilterChangedCommand.Execute(null, this);
            }
        }

        protected virtual bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Commit hook: returning false still lets the popup close but skips the filter-changed
        /// command.
        /// </summary>
        protected virtual bool ApplyFilterOverride()
        {
            return true;
        }

        protected virtual void OnFilterCanBeApplied(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected virtual void OnOpened(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CancelFilterChanges(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            RaiseCloseCommand();
        }

        /// <summary>
        /// A failed Validate leaves the popup open with nothing committed. Otherwise the popup
        /// closes whatever the override returned, and the change notification follows the close
        /// only when the override returned true.
        /// </summary>
        private void ApplyFilter(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            if (Validate())
            {
                var result = ApplyFilterOverride();
                RaiseCloseCommand();
                if (result)
                {
                    RaiseFilterChangedCommand();
                }
            }
        }
    }
}
