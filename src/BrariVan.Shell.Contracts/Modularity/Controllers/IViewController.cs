namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    /// <summary>
    /// Controller of a view component: title, selection, visibility, input, region, availability,
    /// closing, activation and suspension.
    /// </summary>
    public interface IViewController :
        ITitleController,
        ISelectionController,
        IVisibilityController,
        IInputController,
        IParentRegionController,
        IAvailabilityController,
        IClosingController,
        IActivationController,
        ISuspendingController
    {
    }
}
