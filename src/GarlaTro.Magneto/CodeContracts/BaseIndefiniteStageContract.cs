/*
 * Abstract placeholder implementation of IIndefiniteStage: Message returns null, Type returns the
 * default StageType, and AcceptVisitor ignores its argument, so no visitor is ever called.
 */
namespace GarlaTro.Magneto.CodeContracts
{
    using System.Diagnostics.CodeAnalysis;

    using Contracts;

    /// <summary>
    /// Base type for <see cref="IIndefiniteStage"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class BaseIndefiniteStageContract : IIndefiniteStage
    {
        public string Message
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
