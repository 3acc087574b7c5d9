/*
 * Converts window state both ways between the Magneto component state and the shared WindowLayout,
 * copying position, size, activation, window state, title and the restore, pinning and topmost
 * flags field by field. Each direction guards its argument against null and returns an already
 * completed task, so callers can await it without any real asynchronous work.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Builders;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Windows;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.UI.State
{
    internal sealed class MagnetoWindowStateConverter : IFactory<MagnetoWindowComponentState, Task<WindowLayout>>, IFactory<WindowLayout, Task<MagnetoWindowComponentState>>
    {
        public Task<WindowLayout> Create(MagnetoWindowComponentState tabContainerState)
        {
            Guard.ArgumentIsNotNull(tabContainerState, "tabContainerState");

            return new WindowLayout(
                tabContainerState.Left,
                tabContainerState.Top,
                tabContainerState.Width,
                tabContainerState.Height,
                tabContainerState.IsActive,
                tabContainerState.WindowState,
                tabContainerState.Title,
                null, // NOTE: this state doesn't contain screenshots
                tabContainerState.ShouldSkipSplashOnRestore,
                tabContainerState.IsTitleOverriden,
                tabContainerState.IsChanged,
                tabContainerState.OpenedOn,
                tabContainerState.PinnedOrder,
                tabContainerState.IsTopmost
                ).FromValue();
        }

        /// <summary>
        /// The reverse direction is lossy: any screenshot on the layout is dropped and the Guid
        /// argument is always Guid.Empty, so a state converted to a layout and back loses whatever
        /// Guid it carried.
        /// </summary>
        public Task<MagnetoWindowComponentState> Create(WindowLayout layout)
        {
            Guard.ArgumentIsNotNull(layout, "layout");

            return new MagnetoWindowComponentState(
                layout.Left,
                layout.Top,
                layout.Width,
                layout.Height,
                layout.IsActive,
                layout.WindowState,
                Guid.Empty, // NOTE: this state will be used as default state so tabs should be open in same window
                layout.Title,
                layout.ShouldSkipSplashOnRestore,
                layout.IsTitleOverriden,
                layout.IsChanged,
                layout.OpenedOn,
                layout.PinnedOrder,
                layout.IsTopmost
                ).FromValue();
        }
    }
}
