/*
 * Abstract implementation of IStageVisitor in which both explicit Visit overloads, finite and
 * indefinite, throw NotImplementedException. The class is excluded from code coverage.
 */
namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseStageVisitorContract : GarlaTro.Magneto.Contracts.IStageVisitor
{
    void GarlaTro.Magneto.Contracts.IStageVisitor.Visit(GarlaTro.Magneto.Contracts.IFiniteStage stage) => throw new System.NotImplementedException();

    void GarlaTro.Magneto.Contracts.IStageVisitor.Visit(GarlaTro.Magneto.Contracts.IIndefiniteStage stage) => throw new System.NotImplementedException();
}
