/*
 * Counts the tabs whose CanBeClosed is false and, each time that count changes, sets the window's
 * CanBeClosed through the container context: true only when the count is zero.
 */
using System;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Counts the tabs that cannot be closed: the window can be closed only while there is none.
    /// </summary>
    internal class CanBeClosedAggregator : BaseCountAggregator<IMagnetoTabComponent, EventHandler>
    {
        public CanBeClosedAggregator(IMagnetoWindowComponent containerComponent, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
            : base(containerComponent, backgroundTaskFactory, uiTaskFactory)
        {
        }

        public override IComponentPropertyObserver CreateObserverForComponent(IMagnetoTabComponent component)
        {
            // The event's handler type is EventHandler itself, so the handler factory returns the
            // wrapped OnValueChanged unchanged.
            return new ComponentPropertyObserver(
                this,
                component,
                (c, h) => c.CanBeClosedChanged += h,
                (c, h) => c.CanBeClosedChanged -= h,
                c => c.CanBeClosed,
                false,
                h => h);
        }

        protected override Task OnTotalCountChanged(int totalCount, int version)
        {
            // Example: a count of 1 gives false; when that tab's flag becomes true, the count
            // drops to 0 and gives true.
            var canBeClosed = totalCount == 0;
            // The version taken for this total is passed on along with the value.
            return ContainerComponentContext.ExecuteOnUiIfNotStaleAsync(c => c.Window.CanBeClosed = canBeClosed, version);
        }
    }
}
