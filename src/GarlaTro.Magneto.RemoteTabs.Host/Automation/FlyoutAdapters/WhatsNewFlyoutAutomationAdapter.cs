/*
 * Adapts the what's-new flyout, exposing its learn-more link, Next, Back and Close commands as
 * actions, and reporting a fixed window title instead of view-model data.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class WhatsNewFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        private readonly IWhatsNewFlyoutVm _viewModel;

        public WhatsNewFlyoutAutomationAdapter(IWhatsNewFlyoutVm viewModel)
        {
            _viewModel = viewModel;
        }

        protected override FlyoutType Type => FlyoutType.WhatsNew;
        /// <summary>
        /// Content does not read the view model; the title is always the constant "WhatsNew".
        /// </summary>
        protected override GenericFlyoutContent Content => new AutomationWhatsNewContentDto
        {
            WindowTitle = "WhatsNew"
        };

        protected override IEnumerable<IFlyoutGenericContentAction> AvailableActions
        {
            get
            {
                return new[]
                {
                    _viewModel.OpenLearnMoreLink,
                    _viewModel.Next,
                    _viewModel.Back,
                    _viewModel.Close,
                };
            }
        }


        /// <summary>
        /// Overrides the throwing base so that setting state succeeds and changes nothing.
        /// </summary>
        public override void SetState(IDictionary<string, object> state)
        {
            //nothing to do here
        }
    }
}
