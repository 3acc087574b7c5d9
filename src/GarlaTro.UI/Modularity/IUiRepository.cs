using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarlaTro.UI.Modularity
{
    /// <summary>
    /// Manages registered controllers and factories.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Implementation should support receiving component controller by component key 
    /// without searching through components hierarchy in order to avoid overhread of walking 
    /// through hierarchy tree.
    /// </para>
    /// <para>
    /// Therefore because explicit registration of component is required and this registration 
    /// should contain component controller - method <see cref="ResolveController{T}"/> for resolving 
    /// component controller might be used.
    /// </para>
    /// </remarks>
    public interface IUiRepository
    {
        /// <summary>
        /// Resolves controller of type <typeparamref name="TController"/> registered under the key <paramref name="key"/>.
        /// </summary>
        /// <typeparam name="TController">Controller type to be resolved.</typeparam>
        /// <param name="key">Unique key that was used to register factory.</param>
        /// <returns>Controller that may be used as a result of execution of delegate.</returns>
        TController ResolveController<TController>(UiKey key) where TController : class;

        /// <summary>
        /// Tries to find controller of type <typeparamref name="TController"/> registered under the key <paramref name="componentKey"/>.
        /// </summary>
        /// <typeparam name="TController">Controller type to be searched.</typeparam>
        /// <param name="componentKey">Unique key that was used to register component.</param>
        /// <param name="controller">Returns controller if it was found in the repository, null otherwise.</param>
        /// <returns>Whatever controller was found or not.</returns>
        bool TryResolveController<TController>(UiKey componentKey, out TController controller) where TController : class;

        /// <summary>
        /// Tries to find controller of type <typeparamref name="TController"/> registered under the key <paramref name="componentKey"/> in the tree of components.
        /// </summary>
        /// <typeparam name="TController">Controller type to be searched.</typeparam>
        /// <param name="componentKey">Unique key that was used to register component.</param>
        /// <param name="controller">Returns controller if it was found in the repository, null otherwise.</param>
        /// <returns>Whatever controller was found or not.</returns>
        bool TryResolveControllerInTree<TController>(UiKey componentKey, out TController controller) where TController : class;

        /// <summary>
        /// Resolves controller factory of type without parameter registered under the key <paramref name="key"/>.
        /// </summary>
        /// <typeparam name="TController">Controller type to be resolved.</typeparam>
        /// <param name="key">Unique key that was used to register factory.</param>
        /// <returns>Controller result of type <typeparamref name="TController"/></returns>
        IUiFactory<TController> ResolveFactory<TController>(UiKey key) where TController : class;

        /// <summary>
        /// Resolves controller factory registered under the key <paramref name="key"/>.
        /// </summary>
        /// <typeparam name="TController">Controller type to be resolved.</typeparam>
        /// <typeparam name="TParam">Factory parameter type.</typeparam>
        /// <param name="key">Unique key that was used to register factory.</param>
        /// <returns>Controller that may be used as a result of execution of delegate.</returns>
        IUiFactory<TController, TParam> ResolveFactory<TController, TParam>(UiKey key)
            where TController : class;

        /// <summary>
        /// Tries to find factory of type <typeparamref name="TController"/> registered under the key <paramref name="key"/>.
        /// </summary>
        /// <typeparam name="TController">Controller type to be searched.</typeparam>
        /// <param name="key">Unique key that was used to register factory.</param>
        /// <param name="factory">Returns factory if it was found in the repository, null otherwise.</param>
        /// <returns>Whatever factory was found or not.</returns>
        bool TryResolveFactory<TController>(UiKey key, out IUiFactory<TController> factory) where TController : class;

        /// <summary>
        /// Tries to find factory of type <typeparamref name="TController"/> registered under the key <paramref name="key"/>.
        /// </summary>
        /// <typeparam name="TController">Controller type to be searched.</typeparam>
        /// <param name="key">Unique key that was used to register factory.</param>
        /// <param name="factory">Returns factory if it was found in the repository, null otherwise.</param>
        /// <returns>Whatever factory was found or not.</returns>
        bool TryResolveFactory<TController, TParam>(UiKey key, out IUiFactory<TController, TParam> factory)  where TController : class ;

        /// <summary>
        /// Checks whatever factory registered with specified factory key.
        /// </summary>
        /// <param name="factoryKey">Factory key to be checked.</param>
        /// <returns>True if it is registered, false otherwise.</returns>
        bool IsFactoryRegistered(UiKey factoryKey);

        /// <summary>
        /// Checks whatever component registered with specified component key.
        /// </summary>
        /// <param name="componentKey">Component key to be checked.</param>
        /// <returns>True if it is registered, false otherwise.</returns>
        bool IsComponentRegistered(UiKey componentKey);

        /// <summary>
        /// Checks whatever component initialized with specified component key.
        /// </summary>
        /// <param name="componentKey">Component key to be checked.</param>
        /// <returns>True if it is initialized, false otherwise.</returns>
        bool IsComponentInitialized(UiKey componentKey);

        /// <summary>
        /// True when the component was recreated from saved layout rather than newly created.
        /// </summary>
        bool IsComponentRestoredFromLayout(UiKey componentKey);

        /// <summary>
        /// Fails when no component is registered under the key.
        /// </summary>
        bool TryGetComponentMetadata(UiKey componentKey, out ComponentMetadata metadata);

        /// <summary>
        /// Finds the top component of the region holding the given component.
        /// </summary>
        bool TryGetRootRegion(UiKey componentKey, out IUiComponent rootComponent);
        
        /// <summary>
        /// Looks up the correlation id recorded when the component was registered.
        /// </summary>
        bool TryGetCorrelationId(UiKey componentKey, out UiKey correlationId);

        /// <summary>
        /// Gets metadata associated with component factory with specified factory key.
        /// </summary>
        /// <param name="factoryKey">Factory key.</param>
        /// <param name="metadata">Component metadata.</param>
        /// <returns>True if factory was found, false otherwise.</returns>
        bool TryGetFactoryMetadata(UiKey factoryKey, out ComponentMetadata metadata);

        /// <summary>
        /// Gets enumerator that enumerates layout.
        /// </summary>
        /// <returns>Enumerator that returns layout instances.</returns>
        Task<IEnumerable<UiComponentLayout>> GetLayoutAsync();

        /// <summary>
        /// Layout of a single component, unlike GetLayoutAsync which returns all of them.
        /// </summary>
        Task<UiComponentLayout> GetLayoutByIdAsync(UiKey componentId);

        /// <summary>
        /// Factories registered for one region key.
        /// </summary>
        IEnumerable<IUiFactory> GetFactoriesByRegion(UiKey regionKey);

        /// <summary>
        /// Not async itself: returns false when the component is unknown, otherwise hands out the
        /// pending layout task.
        /// </summary>
        bool TryGetComponentLayoutAsync(UiKey componentKey, out Task<UiComponentLayout> layoutTask);
    }
}
