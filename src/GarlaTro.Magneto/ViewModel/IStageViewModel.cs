/*
 * Bindable stage view model whose properties are refreshed by passing progress into Update.
 */
using System.ComponentModel;
using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.ViewModel;

interface IStageViewModel : INotifyPropertyChanged
{
    string Message { get; }

    string ProgressValue { get; }

    int ProgressRaw { get; }

    string DetailedProgressValue { get; }

    StageType Type { get; }

    void Update(IUnitProgress progress);
}
