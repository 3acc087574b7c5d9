/*
 * Immutable bundle of action text, description, the action list and optional extra content.
 * FlyoutViewModel.SetUserChoiceContent copies these fields into a new FlyoutUserChoiceViewModel.
 */
using System.Collections.Generic;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutContentModel : IFlyoutContentModel
    {
        public string ActionText { get; private set; }
        public string Description { get; private set; }
        public IEnumerable<IFlyoutAction> Actions { get; private set; }
        public IFlyoutContent Content { get; private set; }

        /// <summary>
        /// content defaults to null; actions is stored as given, without copying or checks.
        /// </summary>
        public FlyoutContentModel(string actionText, string description, IEnumerable<IFlyoutAction> actions,
            IFlyoutContent content = null)
        {
            ActionText = actionText;
            Description = description;
            Actions = actions;
            Content = content;
        }
    }
}
