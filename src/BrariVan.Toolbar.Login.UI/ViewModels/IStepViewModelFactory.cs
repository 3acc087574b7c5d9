/*
 * Returns the IStepViewModel to use for a given Core IStep.
 */
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.UI.ViewModels;

public interface IStepViewModelFactory
{
    IStepViewModel Get(IStep step);
}
