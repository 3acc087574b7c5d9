using System;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// Asks whether to save the current layout under the entered name before switching:
    /// Apply saves (SaveAndExit, once the name is valid), Discard switches without saving.
    /// </summary>
    internal class SwitchLayoutFlyoutVm : ChangeLayoutNameFlyoutVm, ISwitchLayoutFlyoutVm
    {
        public SwitchLayoutFlyoutVm(string title, string layoutName, string description, Func<string, bool> validateNameFunc,
            string discardText, string applyText, IFlyoutContent additionalContent)
            : base(title, layoutName, validateNameFunc)
        {
            Description = description;
            AdditionalContent = additionalContent;
            DiscardCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.DiscardAndExit.Key, discardText,
                new DelegateCommand(() => OnContentCompletion(WorkspaceFlyoutResult.DiscardAndExit)));
            ApplyCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.SaveAndExit.Key, applyText,
                new DelegateCommand(() => OnContentCompletion(WorkspaceFlyoutResult.SaveAndExit), () => Validate().IsValid), true);
        }

        public string Description { get; }

        public IFlyoutGenericContentAction DiscardCommand { get; }

        public IFlyoutContent AdditionalContent { get; }
    }
}
