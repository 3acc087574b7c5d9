/*
 * Adapts the close-layout flyout view model for automation. It reports the layout name as content,
 * exposes six view-model commands as actions, and lets automation set either the layout name or
 * the remember-choice flag.
 */
using System;
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class CloseLayoutFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        private readonly ICloseLayoutFlyoutVm _viewModel;

        public CloseLayoutFlyoutAutomationAdapter(ICloseLayoutFlyoutVm viewModel)
        {
            _viewModel = viewModel;
        }

        protected override FlyoutType Type => FlyoutType.CloseLayout;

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
                    _viewModel.DiscardCommand,
                    _viewModel.SaveAndExitCommand,
                    _viewModel.ApplyCommand,
                    _viewModel.CheckMyChoiceCommand,
                    _viewModel.UnCheckMyChoiceCommand
                };
            }
        }

        public override void SetState(IDictionary<string, object> state)
        {
            // Keys are checked in order and only one is applied per call, so a dictionary holding
            // both LayoutName and RememberChoice sets only the name. Values are cast directly, so
            // a value of the wrong type throws InvalidCastException.
            if (state.ContainsKey("LayoutName"))
            {
                _viewModel.LayoutName = (string)state["LayoutName"];
            }
            else if (state.ContainsKey("RememberChoice"))
            {
                _viewModel.RememberChoice = (bool)state["RememberChoice"];
            }
        }
    }
}
