using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    /// <summary>
    /// The What's New flyout as UX automation sees it: the actions it offers, matching the
    /// <see cref="WhatsNewFlyoutResult"/> keys and the flyout's close.
    /// </summary>
    public interface IWhatsNewFlyoutVm
    {
        IFlyoutGenericContentAction OpenLearnMoreLink { get; }
        IFlyoutGenericContentAction Next { get; }
        IFlyoutGenericContentAction Back { get; }
        IFlyoutGenericContentAction Close { get; }
    }
}
