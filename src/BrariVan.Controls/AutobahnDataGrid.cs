using System;
using System.Collections;
using System.Windows.Controls;

namespace BrariVan.Controls
{
    /// <summary>
    /// Data grid that raises one event just before and one just after the base class handles a new
    /// ItemsSource.
    /// </summary>
    public class AutobahnDataGrid : DataGrid
    {
        public event EventHandler<EventArgs> ItemsSourceChanging;

        public event EventHandler<EventArgs> ItemsSourceChanged;

        /// <summary>
        /// Raises the <see cref="ItemsSourceChanging" /> and <see cref="ItemsSourceChanged" /> events. 
        /// </summary>
        /// <param name="oldValue">Old value of the <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource"/> property.</param>
        /// <param name="newValue">New value of the <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource"/> property.</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // The order matters: Changing fires before the base grid regenerates columns and
            // items, Changed fires after, so handlers see the old and then the new state.
            OnItemsSourceChanging();
            base.OnItemsSourceChanged(oldValue, newValue);
            OnItemsSourceChanged();
        }

        public AutobahnDataGrid() : base()
        {
        }

        /// <summary>
        /// Raises ItemsSourceChanging with empty args; override to react without subscribing.
        /// </summary>
        protected virtual void OnItemsSourceChanging()
        {
            // Skips raising when no handler is attached, since invoking a null delegate would
            // throw.
            if(ItemsSourceChanging != null)
            {
                ItemsSourceChanging(this, EventArgs.Empty);
            }
        }

        protected virtual void OnItemsSourceChanged()
        {
            if(ItemsSourceChanged != null)
            {
                ItemsSourceChanged(this, EventArgs.Empty);
            }
        }
    }
}
