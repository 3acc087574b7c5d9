/*
 * View model for a description with a list of action buttons, split into main and secondary groups
 * by IsMainGroup. The single UserChoiceCommand receives the clicked action and raises
 * FlyoutContentComplete with that action's Result. FlyoutViewModel subscribes to this event to set
 * its own Result, which is what closes the flyout. A native window handle reaching SetHandle is
 * passed on to the optional extra content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutUserChoiceViewModel : NotificationModel, IFlyoutUserChoiceViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger<FlyoutUserChoiceViewModel>();

        /// <summary>
        /// Starts with a no-op handler, so subscribers can be added and removed without the event
        /// ever being raised on null.
        /// </summary>
        public event Action<FlyoutResult> FlyoutContentComplete = result => { };

        public FlyoutUserChoiceViewModel(string description, IEnumerable<IFlyoutAction> actions, IFlyoutContent content = null)
        {
            Description = description;
            Actions = actions;
            // The command parameter is the action bound to the clicked button.
            UserChoiceCommand = new DelegateCommand<IFlyoutAction>(ExecuteFormAction);
            FlyoutContent = content;
        }

        public string Description { get; private set; }
        public IEnumerable<IFlyoutAction> Actions { get; private set; }
        /// <summary>
        /// Re-filters Actions on every access, so Actions must not be null and lazily produced
        /// sequences are enumerated again each time.
        /// </summary>
        public IEnumerable<IFlyoutAction> MainActions { get { return Actions.Where(x => x.IsMainGroup); } }
        public IEnumerable<IFlyoutAction> SecondaryActions { get { return Actions.Where(x => !x.IsMainGroup); } }
        public DelegateCommand<IFlyoutAction> UserChoiceCommand { get; private set; }
        public IFlyoutContent FlyoutContent { get; private set; }

        public void SetHandle(IntPtr handle)
        {
            FlyoutContent?.SetHandle(handle);
        }

        private void ExecuteFormAction(IFlyoutAction action)
        {
            // Copied to a local first so the delegate cannot change between the check and the
            // call.
            var completeHandler = FlyoutContentComplete;
            if (completeHandler != null)
            {
                // Passes only the action's Result. For example, an action built with
                // FlyoutResult.Cancel completes the flyout with Cancel.
                completeHandler(action.Result);
            }
            else
            {
                Logger.Error("FormAction handler is not set in flyout dialog");
            }
        }
    }
}
