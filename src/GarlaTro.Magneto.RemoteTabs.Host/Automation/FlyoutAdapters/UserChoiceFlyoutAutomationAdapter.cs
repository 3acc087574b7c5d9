/*
 * Adapts a user-choice flyout. Its description becomes the content, and each offered choice
 * becomes an action keyed by the key of that choice's result.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class UserChoiceFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        private readonly IFlyoutUserChoiceViewModel _viewModel;

        public UserChoiceFlyoutAutomationAdapter(IFlyoutUserChoiceViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        protected override FlyoutType Type => FlyoutType.UserChoice;

        protected override GenericFlyoutContent Content => new UserChoiceContentDto
        {
            Description = _viewModel.Description
        };

        /// <summary>
        /// Each wrapper's command passes the original choice to UserChoiceCommand. Wrappers are
        /// never primary and are rebuilt on each enumeration, and lookup by key still finds the
        /// freshly built one.
        /// </summary>
        protected override IEnumerable<IFlyoutGenericContentAction> AvailableActions => _viewModel.Actions.Select(action => new FlyoutGenericContentAction(action.Result.Key, action.Text,
                new DelegateCommand(
                    () => _viewModel.UserChoiceCommand.Execute(action)),
                false
            ));
    }
}
