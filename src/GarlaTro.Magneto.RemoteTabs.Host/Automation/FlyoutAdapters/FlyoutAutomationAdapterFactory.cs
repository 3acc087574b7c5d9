/*
 * Chooses and initializes the automation adapter for a shown flyout. CreateFlyoutAutomationAdapter
 * takes the flyout's generic content, or its user-choice content when that is missing. It maps
 * that model to an adapter by the interface the model implements, then copies the flyout's action
 * text onto the adapter before returning it.
 */
using System;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts.Flyout;
using ICloseLayoutFlyoutVm = GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ICloseLayoutFlyoutVm;
using IWindowRenameFlyoutVm = GarlaTro.Magneto.RemoteTabs.Host.ViewModel.IWindowRenameFlyoutVm;
using IWindowSaveAsFlyoutVm = GarlaTro.Magneto.RemoteTabs.Host.ViewModel.IWindowSaveAsFlyoutVm;

namespace GarlaTro.Magneto.RemoteTabs.Host.Automation.FlyoutAdapters
{
    class FlyoutAutomationAdapterFactory
    {
        public IFlyoutAutomationAdapter CreateFlyoutAutomationAdapter(IFlyout flyout)
        {
            // Generic content wins when both are set; user-choice content is used only when
            // generic content is null.
            IFlyoutContentWithActions model = 
                flyout.ViewModel.FlyoutGenericContent ?? 
                flyout.ViewModel.FlyoutUserChoiceContent;
            
            // With neither content set there is no model to adapt, so creation fails with a plain
            // Exception.
            if (model == null)
            {
                throw new Exception($"Cannot create AutomationAdapter for flyout {flyout.ViewModel.ActionText} because flyout in invalid state. Generic and UserChoice content is not set");
            }

            var adapter = GetFlyoutAutomationAdapter(model);
            // Action text comes from the flyout, not from the model, so it is set after the
            // adapter is built.
            adapter.SetActionText(flyout.ViewModel.ActionText);
            return adapter;
        }

        /// <summary>
        /// Checks run top to bottom and the first matching interface wins, so a model implementing
        /// several of these interfaces gets the adapter of the earliest check. A new flyout kind
        /// needs a branch here, or it reaches the NotImplementedException.
        /// </summary>
        private BaseFlyoutAutomationAdapter GetFlyoutAutomationAdapter(IFlyoutContentWithActions m)
        {
            if (m is IShareLayoutWizardVm)
            {
                return new ShareLayoutFlyoutAutomationAdapter(m as IShareLayoutWizardVm);
            }

            if (m is IFlyoutPreloaderViewModel)
            {
                return new PreloaderFlyoutAutomationAdapter(m as IFlyoutPreloaderViewModel);
            }

            if (m is IWindowSaveAsFlyoutVm)
            {
                return new WindowSaveAsFlyoutAutomationAdapter(m as IWindowSaveAsFlyoutVm);
            }

            if (m is IWindowRenameFlyoutVm)
            {
                return new WindowRenameFlyoutAutomationAdapter(m as IWindowRenameFlyoutVm);
            }

            if (m is IFlyoutUserChoiceViewModel)
            {
                return new UserChoiceFlyoutAutomationAdapter(m as IFlyoutUserChoiceViewModel);
            }

            if (m is ICloseLayoutFlyoutVm)
            {
                return new CloseLayoutFlyoutAutomationAdapter(m as ICloseLayoutFlyoutVm);
            }

            if (m is ILayoutRenameFlyoutVm)
            {
                return new RenameLayoutFlyoutAutomationAdapter(m as ILayoutRenameFlyoutVm);
            }

            if (m is IWhatsNewFlyoutVm)
            {
                return new WhatsNewFlyoutAutomationAdapter(m as IWhatsNewFlyoutVm);
            }

            throw new NotImplementedException($"AutomationAdapter for flyout model {m.GetType().FullName} is not implemented yet. Please ask developers to do it");
        }
    }
}
