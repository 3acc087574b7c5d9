/*
 * Immutable pair of action text and optional content. FlyoutViewModel.SetGenericContent uses it;
 * null content leaves the flyout with no generic content.
 */
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutGenericContentModel : IFlyoutGenericContentModel
    {
        public string ActionText { get; private set; }
        public IFlyoutContentWithActions Content { get; private set; }

        public FlyoutGenericContentModel(string actionText, IFlyoutContentWithActions content = null)
        {
            ActionText = actionText;
            Content = content;
        }
    }
}
