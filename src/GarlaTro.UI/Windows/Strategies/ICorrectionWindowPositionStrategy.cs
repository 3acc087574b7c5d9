namespace GarlaTro.UI.Windows.Strategies
{
    /// <summary>
    /// Defines the contract for applying window position strategy.
    /// </summary>
    internal interface ICorrectionWindowPositionStrategy
    {
        /// <summary>
        /// Applies current instance of <see cref="WindowStrategyContext"/> class to command an <see cref="IWindowStrategy"/> changer
        /// </summary>
        /// <param name="context">
        /// The <see cref="WindowStrategyContext"/> strategy context.
        /// </param>
        /// <param name="strategy">
        /// The <see cref="IWindowStrategy"/> target strategy.
        /// </param>
        void Apply(WindowStrategyContext context, IWindowStrategy strategy);
    }
}
