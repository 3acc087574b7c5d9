/*
 * Abstract placeholder implementation of IFiniteStage whose members return null or the default
 * StageType and whose visitor hook does nothing, so it holds no state and is excluded from code
 * coverage.
 */
namespace GarlaTro.Magneto.CodeContracts
{
    using System.Diagnostics.CodeAnalysis;

    using Contracts;

    /// <summary>
    /// Contracts for <see cref="IFiniteStage"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class BaseFiniteStageContract : IFiniteStage
    {
        /// <summary>
        /// Explicit implementation, so it is reachable only through an IFiniteStage reference.
        /// </summary>
        IUnitProgress IFiniteStage.ProgressUnits
        {
            get
            {
                return null;
            }
        }

        string IStage.Message
        {
            get { return null; }
        }
        public StageType Type
        {
            get { return default(StageType); }
        }
        void IStage.AcceptVisitor(IStageVisitor visitor)
        {
        }
    }
}
