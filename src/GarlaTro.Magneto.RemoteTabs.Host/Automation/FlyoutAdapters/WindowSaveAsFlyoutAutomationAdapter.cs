/*
 * Adapts the window save-as flyout. It reuses the window rename content DTO for its title, offers
 * Discard, Cancel and Save as actions, and lets SetState change the title.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class WindowSaveAsFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        private readonly IWindowSaveAsFlyoutVm _viewModel;

        public WindowSaveAsFlyoutAutomationAdapter(IWindowSaveAsFlyoutVm viewModel)
        {
            _viewModel = viewModel;
        }

        protected override FlyoutType Type => FlyoutType.WindowSaveAs;
        /// <summary>
        /// Content is a WindowRenameContentDto, so callers reading the descriptor see the same
        /// content shape for rename and save-as flyouts and must use Type to tell them apart.
        /// </summary>
        protected override GenericFlyoutContent Content => new WindowRenameContentDto
        {
            WindowTitle = _viewModel.WindowTitle
        };

        protected override IEnumerable<IFlyoutGenericContentAction> AvailableActions
        {
            get
            {
                return new[]
                {
                    _viewModel.DiscardCommand,
                    _viewModel.CancelCommand,
                    _viewModel.SaveCommand
                };
            }
        }

        public override void SetState(IDictionary<string, object> state)
        {
            if (state.ContainsKey("WindowTitle"))
            {
                _viewModel.WindowTitle = (string)state["WindowTitle"];
            }
        }
    }
}
