/*
 * Extension helpers that read a component's order, metadata and original content state from the
 * controllers attached to it, each Try method reporting absence with false and a default out
 * value.
 */
namespace GarlaTro.UI.Modularity
{
    using GarlaTro.Contracts.Metadata;
    using BrariVan.Shell.Core.Modularity;
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;
    using BrariVan.Shell.Contracts.Modularity.Metadata;
    using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
    using BrariVan.Shell.Contracts.Modularity.Controllers;
    using GarlaTro.UI.Contracts.Layout;
    using GarlaTro.UI.Contracts.StateSerialization;
    using BrariVan.Shell.Contracts.Modularity;
    using GarlaTro.UI.Contracts.Modularity;

    public static class UiComponentExtensions
    {
        public static long GetComponentOrder(this IUiComponent component)
        {
            // A component without an IOrderComponentPart sorts as 0.
            return component.TryGetComponentOrder(out var order) ? order : 0;
        }

        public static bool TryGetComponentOrder(this IUiComponent component, out long order)
        {
            if (component.TryGetController<IOrderComponentPart>(out var orderController))
            {
                order = orderController.Order;
                return true;
            }

            order = 0;
            return false;
        }

        public static long GetComponentOrder(this IUiComponent component, ComponentMetadata metadata)
        {
            if (component.TryGetComponentOrder(out var order))
            {
                return order;
            }

            // Falls back to the position stored in the metadata, read by visiting it; when the
            // reader finds none, GetValueOrDefault yields the default value.
            var visitor = new PositionMetadataReader();
            metadata.Accept(visitor);
            return visitor.Position.GetValueOrDefault();
        }

        public static bool TryGetComponentMetadata(this IController controller, out ComponentMetadata metadata)
        {
            // Only an IUiComponent carries controllers, so any other controller yields false and
            // default metadata.
            if (!(controller is IUiComponent component))
            {
                metadata = default;
                return false;
            }

            return component.TryGetController(out metadata);
        }

        public static bool TryGetOriginalContentState(this IController controller, out StateData stateData)
        {
            // A present part whose state is null counts as no state.
            if (controller is IUiComponent component &&
                component.TryGetController<IOriginalContentStatePart>(out var stateController) &&
                stateController.OriginalContentState != null)
            {
                stateData = stateController.OriginalContentState;
                return true;
            }

            stateData = default;
            return false;
        }
    }
}
