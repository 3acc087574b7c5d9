/*
 * Abstract implementation of IStage in which every member throws NotImplementedException. Only
 * Message is implemented explicitly, and the class is excluded from code coverage.
 */
namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseStageContract : GarlaTro.Magneto.Contracts.IStage
{
    string GarlaTro.Magneto.Contracts.IStage.Message => throw new System.NotImplementedException();

    public GarlaTro.Magneto.Contracts.StageType Type => throw new System.NotImplementedException();

    public void AcceptVisitor(GarlaTro.Magneto.Contracts.IStageVisitor visitor) => throw new System.NotImplementedException();
}
