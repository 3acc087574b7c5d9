/*
 * Abstract implementation of the internal IStartFiniteStage whose explicit Target and TargetUnits
 * getters throw NotImplementedException, excluded from code coverage.
 */
namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseStartFiniteStageContract : GarlaTro.Magneto.Model.Stage.IStartFiniteStage
{
    float GarlaTro.Magneto.Model.Stage.IStartFiniteStage.Target => throw new System.NotImplementedException();

    string GarlaTro.Magneto.Model.Stage.IStartFiniteStage.TargetUnits => throw new System.NotImplementedException();
}
