/*
 * Creates two window strategies: centring on the primary screen, and correcting a window onto a
 * visible screen.
 */
namespace GarlaTro.UI.Windows.Strategies
{
    public interface IWindowStrategyFactory
    {
        IWindowStrategy CreatePrimaryScreenCenterStrategy();
        IWindowStrategy CreateVisibleScreenCorrectionStrategy();
    }
}
