using GarlaTro.Magneto.Contracts;
using GarlaTro.Magneto.ViewModel;

namespace GarlaTro.Magneto.Model.Stage;

/// <summary>
/// Creates <see cref="IStageViewModel"/> from <see cref="IStage"/> and optional target progress.
/// </summary>
interface IStageViewModelFactory
{
    /// <summary>
    /// Creates view model for the given stage.
    /// </summary>
    IStageViewModel Create(IStage stage, IUnitProgress? targetProgress);
}
