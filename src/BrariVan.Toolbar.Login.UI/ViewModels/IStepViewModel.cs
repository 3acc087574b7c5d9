/*
 * Ties a view model to the Core Step it presents.
 */
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.UI.ViewModels;

public interface IStepViewModel
{
    Step Step { get; }
}
