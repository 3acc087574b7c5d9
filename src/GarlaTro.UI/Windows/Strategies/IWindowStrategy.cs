/*
 * A window strategy applies itself to a given window strategy context.
 */
namespace GarlaTro.UI.Windows.Strategies
{
    public interface IWindowStrategy
    {
        void Apply(WindowStrategyContext context);
    }
}
