/*
 * Share-layout wizard flyout that switches between steps, exposed as an untyped Step object.
 * SetNextStepHandler receives the layout data chosen in the first step. ShowSecondStep then
 * supplies the shared URL, icons keyed by area and the selected windows.
 */
using System;
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
    internal interface IShareLayoutWizardVm : IFlyoutContentWithActions
    {
        object Step { get; }
        string DataHash { get; }

        /// <summary>
        /// The registered handler gets the selected window layout data when the wizard advances
        /// past the first step.
        /// </summary>
        void SetNextStepHandler(Action<WindowLayoutData[]> handler);
        void Close(FlyoutResult result);
        void ShowFirstStep();
        void ShowSecondStep(
            string sharedLayoutUrl,
            Dictionary<UiKey, byte[]> areaIcons,
            IEnumerable<WindowDto> selectedWindow,
            Action onError);
    }
}
