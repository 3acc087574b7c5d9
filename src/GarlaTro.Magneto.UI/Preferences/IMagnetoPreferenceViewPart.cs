namespace GarlaTro.Magneto.UI.Preferences
{
    using BrariVan.Shell.Contracts.Modularity;
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    /// <summary>
    /// The view half of a preference page: a factory of the page's view that serves the view
    /// component parts of <see cref="MagnetoPreferenceComponent"/> through that view.
    /// </summary>
    internal interface IMagnetoPreferenceViewPart :
        IUiFactory,
        IActivationComponentPart,
        ISelectionComponentPart,
        IVisibilityComponentPart,
        ICloseComponentPart,
        ISuspendingComponentPart,
        IInputComponentPart
    {
        void Destroy();
    }
}
