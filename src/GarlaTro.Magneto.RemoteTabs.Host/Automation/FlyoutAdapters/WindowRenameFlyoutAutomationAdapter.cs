/*
 * Adapts the window rename flyout. The current window title is its content, Cancel and Apply are
 * its actions, and SetState replaces the title when a WindowTitle key is present.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class WindowRenameFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        private readonly IWindowRenameFlyoutVm _viewModel;

        public WindowRenameFlyoutAutomationAdapter(IWindowRenameFlyoutVm viewModel)
        {
            _viewModel = viewModel;
        }

        protected override FlyoutType Type => FlyoutType.WindowRename;
        protected override GenericFlyoutContent Content => new WindowRenameContentDto
        {
            WindowTitle = _viewModel.WindowTitle
        };

        protected override IEnumerable<IFlyoutGenericContentAction> AvailableActions
        {
            get
            {
                // The order here is the order in which automation callers see the actions in the
                // descriptor.
                return new[]
                {
                    _viewModel.CancelCommand,
                    _viewModel.ApplyCommand
                };
            }
        }

        public override void SetState(IDictionary<string, object> state)
        {
            // Other keys are ignored, and a missing WindowTitle leaves the title as it is. A value
            // that is not a string throws on the cast.
            if (state.ContainsKey("WindowTitle"))
            {
                _viewModel.WindowTitle = (string)state["WindowTitle"];
            }
        }
    }
}
