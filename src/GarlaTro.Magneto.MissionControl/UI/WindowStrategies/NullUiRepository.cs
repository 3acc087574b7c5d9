/*
 * Stands in as an IUiRepository that holds nothing: it knows no components, factories or layouts.
 * One shared instance is exposed through Default, and the private constructor keeps it the only
 * one. Resolve calls that must hand back a controller or factory throw NotSupportedException.
 * Every Try method reports false and fills its out value with null, default or UiKey.Empty, and
 * the layout queries give empty or null results, so callers that check before resolving simply
 * find nothing.
 */
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    internal sealed class NullUiRepository : IUiRepository
    {
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static readonly NullUiRepository Default = new NullUiRepository();
        /// <summary>
        /// Private so that Default is the only instance; the type keeps no state, so one shared
        /// instance is enough.
        /// </summary>
        private NullUiRepository()
        {

        }
        /// <inheritdoc />
        public TController ResolveController<TController>(
            UiKey key) where TController : class
        {
           // There is no controller to return and no way to report its absence here, so this
           // throws; TryResolveController reports the same absence as false instead.
           throw new System.NotSupportedException();
        }
        /// <inheritdoc />
        public bool TryResolveController<TController>(
            UiKey componentKey,
            out TController controller) where TController : class
        {
            // The out value is set to default, which is null for the class-constrained
            // TController, because C# requires it to be assigned before returning false.
            controller = default(TController);

            return false;
        }
        /// <inheritdoc />
        public bool TryResolveControllerInTree<TController>(
            UiKey componentKey,
            out TController controller) where TController : class
        {
            controller = default(TController);

            return false;
        }
        /// <inheritdoc />
        public IUiFactory<TController> ResolveFactory<TController>(
            UiKey key) where TController : class
        {
            // As with ResolveController, no factory exists, so this throws rather than returning
            // null; the Try overloads report the absence as false.
            throw new System.NotSupportedException();
        }
        /// <inheritdoc />
        public IUiFactory<TController, TParam> ResolveFactory<TController, TParam>(
            UiKey key) where TController : class
        {
            throw new System.NotSupportedException();
        }
        /// <inheritdoc />
        public bool TryResolveFactory<TController>(
            UiKey key,
            out IUiFactory<TController> factory) where TController : class
        {
            factory = null;
            return false;
        }
        /// <inheritdoc />
        public bool TryResolveFactory<TController, TParam>(
            UiKey key,
            out IUiFactory<TController, TParam> factory) where TController : class
        {
            factory = null;
            return false;
        }
        /// <inheritdoc />
        public bool IsFactoryRegistered(UiKey factoryKey)
        {
            return false;
        }

        /// <inheritdoc />
        public bool IsComponentRegistered(UiKey componentKey)
        {
            return false;
        }

        /// <inheritdoc />
        public bool IsComponentInitialized(UiKey componentKey)
        {
            return false;
        }

        /// <inheritdoc />
        public bool IsComponentRestoredFromLayout(UiKey componentKey)
        {
            return false;
        }

        /// <inheritdoc />
        public bool TryGetComponentMetadata(UiKey componentKey, out ComponentMetadata metadata)
        {
            metadata = null;

            return false;
        }

        /// <inheritdoc />
        public bool TryGetRootRegion(UiKey componentKey, out IUiComponent rootComponent)
        {
            rootComponent = null;

            return false;
        }

        /// <inheritdoc />
        public bool TryGetCorrelationId(UiKey componentKey, out UiKey correlationId)
        {
            correlationId = UiKey.Empty;

            return false;
        }
        /// <inheritdoc />
        public bool TryGetFactoryMetadata(UiKey factoryKey, out ComponentMetadata metadata)
        {
            metadata = null;

            return false;
        }
        /// <inheritdoc />
        public Task<IEnumerable<UiComponentLayout>> GetLayoutAsync()
        {
            // Returns an empty sequence rather than null, so callers can enumerate the layout
            // without a null check.
            return Enumerable.Empty<UiComponentLayout>().FromValue();
        }
        /// <inheritdoc />
        public Task<UiComponentLayout> GetLayoutByIdAsync(UiKey componentId)
        {
            // The cast gives null a type, so the FromValue extension produces a Task of
            // UiComponentLayout whose result is null.
            return ((UiComponentLayout)null).FromValue();
        }
        /// <inheritdoc />
        public IEnumerable<IUiFactory> GetFactoriesByRegion(UiKey regionKey)
        {
            // Empty, never null, for any region key.
            return Enumerable.Empty<IUiFactory>();
        }
        /// <inheritdoc />
        public bool TryGetComponentLayoutAsync(UiKey componentKey, out Task<UiComponentLayout> layoutTask)
        {
            // Although false is returned, the out task is a real task that produces null, so a
            // caller that awaits it anyway gets null rather than a null task.
            layoutTask = Task.Factory.StartNew(() => (UiComponentLayout)null);

            return false;
        }
    }
}
