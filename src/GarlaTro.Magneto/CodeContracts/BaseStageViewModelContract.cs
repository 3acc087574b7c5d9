/*
 * Abstract implementation of the internal IStageViewModel in which every member throws
 * NotImplementedException, including the PropertyChanged accessors. All members are implemented
 * explicitly, so they are reachable only through an interface reference. The class is excluded
 * from code coverage.
 */
using System.ComponentModel;

namespace GarlaTro.Magneto.CodeContracts;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal abstract class BaseStageViewModelContract : GarlaTro.Magneto.ViewModel.IStageViewModel
{
    /// <summary>
    /// Subscribing or unsubscribing throws, so any binding that attaches to this event fails at
    /// once.
    /// </summary>
    event PropertyChangedEventHandler? INotifyPropertyChanged.PropertyChanged
    {
        add => throw new System.NotImplementedException();

        remove => throw new System.NotImplementedException();
    }

    string GarlaTro.Magneto.ViewModel.IStageViewModel.Message => throw new System.NotImplementedException();

    string GarlaTro.Magneto.ViewModel.IStageViewModel.ProgressValue => throw new System.NotImplementedException();

    int GarlaTro.Magneto.ViewModel.IStageViewModel.ProgressRaw => throw new System.NotImplementedException();

    string GarlaTro.Magneto.ViewModel.IStageViewModel.DetailedProgressValue => throw new System.NotImplementedException();

    GarlaTro.Magneto.ViewModel.StageType GarlaTro.Magneto.ViewModel.IStageViewModel.Type => throw new System.NotImplementedException();

    /// <summary>
    /// The parameter type comes from Contracts while Type above uses ViewModel.StageType, and the
    /// two enums are distinct types.
    /// </summary>
    void GarlaTro.Magneto.ViewModel.IStageViewModel.Update(GarlaTro.Magneto.Contracts.IUnitProgress progress) => throw new System.NotImplementedException();
}
