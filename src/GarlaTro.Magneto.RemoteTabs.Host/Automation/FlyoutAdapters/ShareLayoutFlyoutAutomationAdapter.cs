/*
 * Adapts the two-step share-layout wizard for automation. Content, actions, internal commands and
 * state each read the wizard's current Step every time they are called. On step 1 they expose the
 * running windows with their checked flags, Cancel as the action, and Next and SelectAll as
 * internal commands. On step 2 they expose the shareable link, Finish and Back. Any other step
 * value makes each of them throw, so queries need a step to be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.UxAutomationModels;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class ShareLayoutFlyoutAutomationAdapter : BaseFlyoutAutomationAdapter
    {
        private readonly IShareLayoutWizardVm _viewModel;

        public ShareLayoutFlyoutAutomationAdapter(IShareLayoutWizardVm viewModel)
        {
            _viewModel = viewModel;
        }

        protected override FlyoutType Type => FlyoutType.ShareLayout;

        protected override GenericFlyoutContent Content
        {
            get
            {
                var currentStep = _viewModel.Step;
                // Each running window becomes a CheckableItem pairing its checked flag with its
                // layout data. ToArray takes a snapshot, so the DTO does not follow later
                // selection changes.
                if (currentStep is ShareLayoutWizardStep1Vm)
                {
                    var vm = currentStep as ShareLayoutWizardStep1Vm;
                    return new ShareFlyoutWindowsContentDto
                    {
                        IsAllSelected = vm.AllWindowsSelected,
                        RunningWindows = vm.RunningWindows.Select(model => new CheckableItem<GarlaTro.Magneto.RemoteTabs.Contracts.WindowLayoutData>
                        {
                            Checked = model.IsChecked,
                            Item = model.Data
                        }).ToArray()
                    };
                }

                if (currentStep is ShareLayoutWizardStep2Vm)
                {
                    var vm = currentStep as ShareLayoutWizardStep2Vm;
                    return new ShareFlyoutLinkContentDto
                    {
                        SharableLink = vm.LinkUrl
                    };
                }

                throw new Exception("Share Flyout in invalid state - no step selected");
            }
        }

        /// <summary>
        /// Step 1 exposes Cancel and step 2 exposes Finish as the only user-facing action. The list
        /// is rebuilt on each read, so it follows whatever step is current at that moment.
        /// </summary>
        protected override IEnumerable<IFlyoutGenericContentAction> AvailableActions
        {
            get
            {
                var currentStep = _viewModel.Step;
                if (currentStep is ShareLayoutWizardStep1Vm)
                {
                    var vm = currentStep as ShareLayoutWizardStep1Vm;
                    return new List<IFlyoutGenericContentAction>()
                    {
                        vm.CancelCommand
                    };
                }

                if (currentStep is ShareLayoutWizardStep2Vm)
                {
                    var vm = currentStep as ShareLayoutWizardStep2Vm;
                    return new List<IFlyoutGenericContentAction>()
                    {
                        vm.FinishCommand
                    };
                }

                throw new Exception("Share Flyout in invalid state - no step selected");
            }
        }

        /// <summary>
        /// Internal commands are listed apart from the user-facing actions and are run through
        /// ExecuteInternalCommand, which finds them by key in this list.
        /// </summary>
        protected override IEnumerable<IFlyoutGenericContentAction> InternalCommands
        {
            get
            {
                var currentStep = _viewModel.Step;
                if (currentStep is ShareLayoutWizardStep1Vm)
                {
                    var vm = currentStep as ShareLayoutWizardStep1Vm;
                    return new List<IFlyoutGenericContentAction>()
                    {
                        vm.NextCommand,
                        vm.SelectAllCommand
                    };
                }

                if (currentStep is ShareLayoutWizardStep2Vm)
                {
                    var vm = currentStep as ShareLayoutWizardStep2Vm;
                    return new List<IFlyoutGenericContentAction>()
                    {
                        vm.BackCommand
                    };
                }

                throw new Exception("Share Flyout in invalid state - no step selected");
            }
        }

        public override void SetState(IDictionary<string, object> state)
        {
            var currentStep = _viewModel.Step;
            
            // On step 2 only the link is shown and it cannot be set, so any state request fails
            // there.
            if (currentStep is ShareLayoutWizardStep2Vm)
            {
                throw new InvalidOperationException("Cannot update link for Share Layout flyout");
            }

            if (currentStep is ShareLayoutWizardStep1Vm)
            {
                var vm = _viewModel.Step as ShareLayoutWizardStep1Vm;
                foreach (var windowCheckBoxVm in vm.RunningWindows)
                {
                    // State keys are window ids as strings. For example, a window whose WindowId
                    // prints as 42 is set by key "42" with a Boolean value, and a window whose id
                    // is absent keeps its current check.
                    var key = windowCheckBoxVm.Data.WindowDto.WindowId.ToString();
                    //windows unavailable for sharing are not stored in data bag so we should not modify them through the api
                    if (state.ContainsKey(key))
                    {
                        windowCheckBoxVm.IsChecked = (bool)state[key];
                    }

                    // Runs once for each running window after that window's flag is handled,
                    // including windows whose flag was not in the state.
                    vm.ChangeSelectedWindowsCommand.Execute(null);
                }
            }
            else
            {
                throw new Exception("SetContent available only on the first step in Share Layout flyout");
            }
        }
    }
}
