/*
 * Adapts the layout rename flyout. Its content carries the current layout name, Cancel and Apply
 * are its actions, and SetState writes a new name into the view model.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class RenameLayoutFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        private readonly ILayoutRenameFlyoutVm _viewModel;

        public RenameLayoutFlyoutAutomationAdapter(ILayoutRenameFlyoutVm viewModel)
        {
            _viewModel = viewModel;
        }

        protected override FlyoutType Type => FlyoutType.RenameLayout;

        protected override GenericFlyoutContent Content => new LayoutRenameContentDto
        {
            LayoutName = _viewModel.LayoutName
        };

        protected override IEnumerable<IFlyoutGenericContentAction> AvailableActions
        {
            get
            {
                return new[]
                {
                    _viewModel.CancelCommand,
                    _viewModel.ApplyCommand
                };
            }
        }

        public override void SetState(IDictionary<string, object> state)
        {
            // Other keys are ignored, and a missing LayoutName key leaves the name unchanged. A
            // value that is not a string throws on the cast.
            if (state.ContainsKey("LayoutName"))
            {
                _viewModel.LayoutName = (string) state["LayoutName"];
            }
        }
    }
}
