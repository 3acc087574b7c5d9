/*
 * Exposes a flyout view model to automation callers: each subclass supplies a flyout type,
 * optional content and two action lists, and this base turns them into a descriptor DTO and runs
 * actions by id. The factory creates an adapter and sets its action text. Callers then read the
 * descriptor, set state, or execute actions, which are looked up by key in the same lists the
 * descriptor reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;
using ICloseLayoutFlyoutVm = GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ICloseLayoutFlyoutVm;
using IWindowRenameFlyoutVm = GarlaTro.Magneto.RemoteTabs.Host.ViewModel.IWindowRenameFlyoutVm;
using IWindowSaveAsFlyoutVm = GarlaTro.Magneto.RemoteTabs.Host.ViewModel.IWindowSaveAsFlyoutVm;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    abstract class BaseFlyoutAutomationAdapter : IFlyoutAutomationAdapter
    {
        protected abstract FlyoutType Type
        {
            get;
        }

        protected virtual string ActionText { get; set; }
        /// <summary>
        /// Defaults are empty lists and null content, so an adapter that overrides nothing reports
        /// only its type and action text.
        /// </summary>
        protected virtual IEnumerable<IFlyoutGenericContentAction> AvailableActions => Enumerable.Empty<IFlyoutGenericContentAction>();
        protected virtual IEnumerable<IFlyoutGenericContentAction> InternalCommands => Enumerable.Empty<IFlyoutGenericContentAction>();
        protected virtual GenericFlyoutContent Content => null;
        
        public FlyoutAutomationDescriptorDto GetDescriptorDto()
        {
            return new FlyoutAutomationDescriptorDto
            {
                Type = Type,
                ActionText = ActionText,
                Actions = AvailableActions.Select(ToAutomationDto),
                InternalCommands = InternalCommands.Select(ToAutomationDto),
                Content = Content
            };
        }

        /// <summary>
        /// Rejects state by default; adapters with editable fields override this.
        /// </summary>
        public virtual void SetState(IDictionary<string, object> state)
        {
            throw new InvalidOperationException($"Cannot set state for {Type} flyout");
        }
        
        public void SetActionText(string actionText)
        {
            ActionText = actionText;
        }

        public void ExecuteAction(Guid actionId)
        {
            Execute(AvailableActions, actionId, "Action");
        }

        public void ExecuteInternalCommand(Guid commandId)
        {
            Execute(InternalCommands, commandId, "Internal Command");
        }

        private void Execute(IEnumerable<IFlyoutGenericContentAction> actions, Guid actionId, string actionType)
        {
            // Searches by Key in the same list the descriptor reports, so an id taken from
            // GetDescriptorDto maps back to that action. An unknown id throws, and a command whose
            // CanExecute returns false also throws instead of being skipped.
            IFlyoutGenericContentAction action = actions.FirstOrDefault(a => a.Key == actionId);
            if (action == null)
            {
                throw new InvalidOperationException($"There is no {actionType} with id '{actionId}' in {Type} flyout");
            }

            if (action.Command.CanExecute(null))
            {
                action.Command.Execute(null);
            }
            else
            {
                throw new InvalidOperationException($"{actionType} '{actionId}' in {Type} flyout is blocked from execution");
            }
        }

        private FlyoutActionAutomationDto ToAutomationDto(IFlyoutGenericContentAction action)
        {
            return new FlyoutActionAutomationDto
            {
                Id = action.Key,
                IsPrimary = action.IsPrimary,
                Text = action.Text
            };
        }
    }
}
