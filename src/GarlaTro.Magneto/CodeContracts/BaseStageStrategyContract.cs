/*
 * Abstract implementation of IStageStrategy whose explicit Compare throws NotImplementedException
 * for any pair of descriptors, excluded from code coverage.
 */
namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseStageStrategyContract : GarlaTro.Magneto.Model.Stage.IStageStrategy
{
    int GarlaTro.Magneto.Model.Stage.IStageStrategy.Compare(GarlaTro.Magneto.Model.Stage.IStageDescriptor left, GarlaTro.Magneto.Model.Stage.IStageDescriptor right) => throw new System.NotImplementedException();
}
