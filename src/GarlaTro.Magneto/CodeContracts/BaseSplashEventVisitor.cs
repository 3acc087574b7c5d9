/*
 * Abstract ISplashEventVisitor whose six Visit overloads all have empty bodies; they are not
 * virtual, so a derived type can only hide them, not override them.
 */
namespace GarlaTro.Magneto.CodeContracts
{
    using System.Diagnostics.CodeAnalysis;

    using Contracts;

    /// <summary>
    /// Contracts for <see cref="ISplashEventVisitor"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class BaseSplashEventVisitor : ISplashEventVisitor
    {
        /// <summary>
        /// The overload is picked at compile time by each event's Accept, which passes itself as
        /// its concrete type.
        /// </summary>
        public void Visit(ShowCompleteEvent showEvent)
        {
        }

        public void Visit(ShowStartEvent showEvent)
        {
        }

        public void Visit(OnShutdownEvent onShutdownEvent)
        {
        }

        public void Visit(PositionChangedEvent positionChangedEvent)
        {
        }

        public void Visit(WindowStateChangedEvent windowStateChangedEvent)
        {
        }

        public void Visit(OnFreezedEvent onFreezedEvent)
        {
        }
    }
}
