/*
 * Creates the related-applications menu for a parent component. It reads that parent from the
 * context's parameter metadata, asks the ambassador observer for the parent's related-application
 * groups, and turns them into a tree of ItemMetadata. It then constructs each node through the
 * context's constructor. Building the tree is synchronous and relies on the menu metadata factory;
 * construction is asynchronous, with each parent created before its children, and the result is
 * the root menu component. When no owner descriptor can be built, the menu is built from an empty
 * group list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Core.Metadata;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ValidationRules;

namespace GarlaTro.Magneto.Ambassador.RelatedApplications
{
    internal sealed class RelatedApplicationMenuComponentFactory : BaseUiComponentFactory
    {
        private readonly IMenuComponentMetadataFactory _menuComponentMetadataFactory;
        private readonly IAmbassadorObserver _ambassadorObserver;

        /// <summary>
        /// The validation rules come from a static method because they must be passed to the base
        /// constructor before this instance's fields exist.
        /// </summary>
        public RelatedApplicationMenuComponentFactory(
            IAmbassadorObserver ambassadorObserver,
            IMenuComponentMetadataFactory menuComponentMetadataFactory)
            : base(CreateRules())
        {
            Guard.ArgumentIsNotNull(ambassadorObserver, nameof(ambassadorObserver));
            Guard.ArgumentIsNotNull(menuComponentMetadataFactory, nameof(menuComponentMetadataFactory));

            _menuComponentMetadataFactory = menuComponentMetadataFactory;
            _ambassadorObserver = ambassadorObserver;
        }

        protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            // With no resolvable owner, an empty group list yields a root separator region with no
            // children, so only that root is constructed.
            IAmbassadorComponentDescriptor ownerComponentDescriptor = GetOwnerComponentDescriptor(context);
            if (ownerComponentDescriptor == null)
            {
                // context.Position is cast to MetadataOrder and becomes the root's order; every
                // deeper order is derived from it through NextLevel and Next.
                return CreateMenuTree(context, BuildMenuMetadata((MetadataOrder)context.Position, new ComponentRelatedApplicationGroupDescriptor[0]));
            }

            // The group lookup is asynchronous, so the metadata build happens inside the
            // continuation, and Unwrap flattens the nested task so the caller receives the root
            // menu component directly.
            return _ambassadorObserver.OnGetRelatedApplications(ownerComponentDescriptor)
                                      .ContinueWith(
                                          t => CreateMenuTree(context, BuildMenuMetadata((MetadataOrder)context.Position, t.Result)),
                                          context.TaskFactory)
                                      .Unwrap(context.TaskFactory.Scheduler);
        }

        private static IEnumerable<IMetadataValidationRule> CreateRules()
        {
            // The single rule refers to IRelatedApplicationsMenuComponentController, the same
            // controller type the related-applications metadata builder registers its region with.
            return new[] { new ControllerValidationRule<IRelatedApplicationsMenuComponentController>(true) };
        }

        /// <summary>
        /// Returns null unless the parameter value is an IUiComponent exposing both a correlation
        /// id controller and its factory ComponentMetadata. Those supply the descriptor's factory
        /// key, region key and correlation id.
        /// </summary>
        private static IAmbassadorComponentDescriptor GetOwnerComponentDescriptor(ComponentContext context)
        {
            ParameterValueReader parameterValueReader = new ParameterValueReader();
            // The visitor stores each ParameterValueMetadata value it visits, so if more than one
            // is visited, the last value wins.
            context.Metadata.Accept(parameterValueReader);

            IUiComponent parentComponent = parameterValueReader.ParameterValue as IUiComponent;
            ICorrelationIdContainerController correlationIdController;
            IUiComponent comp;
            ComponentMetadata factoryMetadata;
            if (parentComponent == null ||
                !parentComponent.TryGetController(out correlationIdController) ||
                !parentComponent.TryGetController(out factoryMetadata))
            {
                return null;
            }

            // The boolean result is ignored; when comp is null, the ?? below falls back to
            // UiKey.Empty for the root region key.
            context.Repository.TryGetRootRegion(context.ComponentKey, out comp);

            return new AmbassadorComponentDescriptor(
                parentComponent.ComponentKey,
                factoryMetadata.FactoryKey,
                factoryMetadata.RegionKey,
                factoryMetadata.RegionKey,
                correlationIdController.CorrelationId,
                comp?.ComponentKey ?? UiKey.Empty,
                context.IsRestoredFromLayout);
        }

        /// <summary>
        /// Constructs this node's component and then, recursively, its children, and resolves to
        /// this node's component rather than any child's. Children start only inside the parent
        /// task's continuation, so each child is constructed after the component whose key it names
        /// as its parent region.
        /// </summary>
        private Task<IUiComponent> CreateMenuTree(ComponentContext context, ItemMetadata menuMetadata)
        {
            // The outer correlation id is copied onto every node's context, so the whole menu tree
            // carries the same id.
            UiConstructorComponentContext menuContext = new UiConstructorComponentContext(
                menuMetadata.ComponentMetadata,
                menuMetadata.MetadataOrder) { CorrelationId = context.CorrelationId };

            Task<IUiComponent> menuTask = context.Constructor.CreateComponentAsync<IUiComponent>(menuContext);
            // Leaves return the construction task directly, without adding a continuation.
            if (menuMetadata.ChildrenMetadata.Length == 0)
            {
                return menuTask;
            }

            return menuTask.ContinueWith(
                parentTask =>
                {
                    // A single child is chained directly. The continuation returns
                    // parentTask.Result, so the task still yields the parent component after
                    // waiting for the child's subtree.
                    if (menuMetadata.ChildrenMetadata.Length == 1)
                    {
                        return CreateMenuTree(context, menuMetadata.ChildrenMetadata[0])
                            .ContinueWith(t => parentTask.Result);
                    }

                    Task<IUiComponent>[] childrenTasks = new Task<IUiComponent>[menuMetadata.ChildrenMetadata.Length];
                    for (int i = 0; i < childrenTasks.Length; i++)
                    {
                        childrenTasks[i] = CreateMenuTree(context, menuMetadata.ChildrenMetadata[i]);
                    }

                    // Sibling subtrees are started together, and ContinueWhenAll waits for every
                    // one of them before yielding the parent's component; the children's own
                    // results are discarded.
                    return context.TaskFactory.ContinueWhenAll(childrenTasks, tasks => parentTask.Result);
                }).Unwrap(context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// With exactly one group, that group's separator region sits directly in the application
        /// menu region. Otherwise an untitled separator region is created there, and each group
        /// becomes a child of it one level deeper. Example: three groups at order o give a root at
        /// o and children at o.NextLevel(), then Next() of that, then Next() again.
        /// </summary>
        private ItemMetadata BuildMenuMetadata(
            MetadataOrder metadataOrder,
            ComponentRelatedApplicationGroupDescriptor[] relatedApplicationsGroup)
        {
            if (relatedApplicationsGroup.Length == 1)
            {
                return BuildMenuMetadata(
                    metadataOrder,
                    ApplicationMenuRegionBuilder.Key,
                    relatedApplicationsGroup[0]);
            }

            ItemMetadata root = new ItemMetadata(
                _menuComponentMetadataFactory.CreateSeparatedGroupRegion(ApplicationMenuRegionBuilder.Key),
                new ItemMetadata[relatedApplicationsGroup.Length],
                metadataOrder);
            metadataOrder = metadataOrder.NextLevel();

            for (int i = 0; i < root.ChildrenMetadata.Length; i++)
            {
                root.ChildrenMetadata[i] = BuildMenuMetadata(
                    metadataOrder,
                    root.ComponentMetadata.ComponentKey,
                    relatedApplicationsGroup[i]);

                metadataOrder = metadataOrder.Next();
            }

            return root;
        }

        /// <summary>
        /// A group becomes a titled separator region under parentRegionKey. Its items are keyed to
        /// the group's new component key and ordered one level below the group's own order.
        /// </summary>
        private ItemMetadata BuildMenuMetadata(
            MetadataOrder metadataOrder,
            UiKey parentRegionKey,
            ComponentRelatedApplicationGroupDescriptor relatedApplicationsGroup)
        {
            ComponentMetadata groupMetadata = _menuComponentMetadataFactory.CreateSeparatedGroupRegion(
                parentRegionKey,
                relatedApplicationsGroup.GroupTitle);

            return new ItemMetadata(
                groupMetadata,
                ConvertGroupSubItems(
                    metadataOrder.NextLevel(),
                    groupMetadata.ComponentKey,
                    relatedApplicationsGroup.Items),
                metadataOrder);
        }

        /// <summary>
        /// Items with non-empty SubItems become drop-down submenus, and each of their sub-items is
        /// built as a full group, so nesting can repeat to any depth. All other items become launch
        /// commands with no children. A null items array yields no children.
        /// </summary>
        private ItemMetadata[] ConvertGroupSubItems(
            MetadataOrder metadataOrder,
            UiKey parentRegionKey,
            ComponentRelatedApplicationDescriptor[] items)
        {
            if (items == null)
            {
                return new ItemMetadata[0];
            }

            ItemMetadata[] metadataItems = new ItemMetadata[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                ComponentRelatedApplicationDescriptor item = items[i];

                if (item.SubItems != null && item.SubItems.Length > 0)
                {
                    ComponentMetadata menuMetadata = _menuComponentMetadataFactory.CreateDropDownSubMenu(
                        parentRegionKey,
                        item.DisplayName,
                        item.Icon);

                    ItemMetadata[] subItems = new ItemMetadata[item.SubItems.Length];
                    // Each submenu's groups start one level below the submenu's order and advance
                    // with Next among themselves.
                    MetadataOrder subItemsOrder = metadataOrder.NextLevel();
                    for (int j = 0; j < item.SubItems.Length; j++)
                    {
                        subItems[j] = BuildMenuMetadata(
                            subItemsOrder,
                            menuMetadata.ComponentKey,
                            item.SubItems[j]);

                        subItemsOrder = subItemsOrder.Next();
                    }

                    metadataItems[i] = new ItemMetadata(menuMetadata, subItems, metadataOrder);
                }
                else
                {
                    metadataItems[i] = new ItemMetadata(
                        _menuComponentMetadataFactory.CreateCommandMenuItem(
                            parentRegionKey,
                            item.ApplicationIdentifier,
                            item.DisplayName,
                            item.Icon),
                        new ItemMetadata[0], 
                        metadataOrder);
                }

                // The order advances after every item, submenu or command alike, so siblings keep
                // their array order.
                metadataOrder = metadataOrder.Next();
            }

            return metadataItems;
        }

        private sealed class ParameterValueReader : BaseShallowMetadataVisitor
        {
            private object _parameterValue;

            public object ParameterValue
            {
                get { return _parameterValue; }
            }

            public override void Visit(ParameterValueMetadata metadata)
            {
                _parameterValue = metadata.ParameterValue;
            }
        }

        /// <summary>
        /// Node of the menu description. The children array reference is fixed at construction, but
        /// BuildMenuMetadata fills its slots afterwards.
        /// </summary>
        private class ItemMetadata
        {
            private readonly ComponentMetadata _componentMetadata;
            private readonly ItemMetadata[] _childrenMetadata;
            private readonly MetadataOrder _metadataOrder;

            public ItemMetadata(ComponentMetadata componentMetadata, ItemMetadata[] childrenMetadata, MetadataOrder metadataOrder)
            {
                _componentMetadata = componentMetadata;
                _childrenMetadata = childrenMetadata;
                _metadataOrder = metadataOrder;
            }

            public ComponentMetadata ComponentMetadata
            {
                get { return _componentMetadata; }
            }

            public ItemMetadata[] ChildrenMetadata
            {
                get { return _childrenMetadata; }
            }

            public MetadataOrder MetadataOrder
            {
                get { return _metadataOrder; }
            }
        }
    }
}
