using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Windows.Strategies.WindowActivationStrategies
{
    /// <summary>
    /// Intended for changing of released windows activation states.
    /// </summary>
    internal interface IWindowActivationStrategy
    {
        /// <summary>
        /// Called by <see cref="WindowAppearanceStrategy"/> to register a component.
        /// </summary>
        /// <param name="component">
        /// The <see cref="IUiComponent"/> object that should be registered.
        /// </param>
        void Register(IUiComponent component);

        /// <summary>
        /// Called by <see cref="WindowAppearanceStrategy"/> to unregister a component.
        /// </summary>
        /// <param name="component">
        /// The <see cref="IUiComponent"/> object that should be unregistered.
        /// </param>
        void Unregister(IUiComponent component);

        /// <summary>
        /// Used to activate a component.
        /// </summary>
        /// <param name="component">
        /// The <see cref="IUiComponent"/> object that should be activated.
        /// </param>
        void OnActivate(IUiComponent component);

        /// <summary>
        /// Used to deactivate a component.
        /// </summary>
        /// <param name="component">
        /// The <see cref="IUiComponent"/> object that should be deactivated.
        /// </param>
        void OnDeactivate(IUiComponent component);

        /// <summary>
        /// Used to change window activation of the next activated window.
        /// </summary>
        /// <param name="component">
        /// The <see cref="IUiComponent"/> object that should be applied.
        /// </param>
        /// <returns>
        /// Returns true when the target strategy should be applied.
        /// </returns>
        bool ActivateNextWindow(IUiComponent component);
    }
}
