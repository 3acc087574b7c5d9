/*
 * Abstract implementation of IUnitProgress in which every getter throws NotImplementedException.
 * Percentage is public, while Value and Units are explicit. The class is excluded from code
 * coverage.
 */
namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseUnitProgressContract : GarlaTro.Magneto.Contracts.IUnitProgress
{
    float GarlaTro.Magneto.Contracts.IUnitProgress.Value => throw new System.NotImplementedException();

    public float Percentage => throw new System.NotImplementedException();

    string GarlaTro.Magneto.Contracts.IUnitProgress.Units => throw new System.NotImplementedException();
}
