namespace GarlaTro.UI.Windows.Strategies
{
    /// <summary>
    /// A window strategy that only places the window (sets its position), as the UI core's
    /// position strategies do.
    /// </summary>
    internal interface IWindowPositionStrategy : IWindowStrategy
    {
    }
}
