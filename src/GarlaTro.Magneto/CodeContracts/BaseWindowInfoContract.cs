/*
 * Abstract implementation of IWindowInfo whose public WindowRect and WindowState getters throw
 * NotImplementedException, excluded from code coverage.
 */
using System.Windows;

namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseWindowInfoContract : GarlaTro.Magneto.Contracts.IWindowInfo
{
    public Rect WindowRect => throw new System.NotImplementedException();

    public WindowState WindowState => throw new System.NotImplementedException();
}
