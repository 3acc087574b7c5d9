/*
 * Turns a view part tree into the status bar's view model tree and wraps it as content with a data
 * template. Each root becomes a node with a left and a right leaf. Children keyed LeftBarKey feed
 * the left leaf; children keyed RightBarKey, plus any other children, feed the right leaf. Nested
 * region parts recurse into further nodes. One SeparatorContext is shared across the whole
 * traversal, so separator placement depends on the order in which items are visited, left leaf
 * before right.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Magneto.UI.StatusBar.ViewModels;
using GarlaTro.Magneto.UI.StatusBar.Models;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts;
using Constants = GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ViewParts;

namespace GarlaTro.Magneto.UI.StatusBar
{
    internal sealed class StatusBarPresentationProvider : BaseViewPartPresentationProvider
    {
        public StatusBarPresentationProvider(IViewPartRepository repository, TaskFactory taskFactory)
            : base(repository, taskFactory)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
        }

        protected override IContentComponentPart GetContentComponentPart(IViewPart viewPart, TaskFactory uiTaskFactory)
        {
            // A fresh context per call means the first item visited in the whole bar never gets a
            // leading separator.
            var item = CreateNodeViewModel(viewPart, new SeparatorContext());
            if (item != null)
            {
                var viewModel = new StatusBarViewModel(new[] { item });
                return new StatusBarComponentPart(viewModel);
            }

            // A root with no items still yields a part, with null content; Dispose tolerates that
            // null.
            return new StatusBarComponentPart(null);
        }

        private static IGenericStatusBarViewModel CreateLeafViewModel(IEnumerable<IViewPart> parameters, SeparatorContext context)
        {
            var list = new List<IGenericStatusBarViewModel>();
            foreach (var viewPart in parameters)
            {
                // Parts keyed as the status bar region are nested groups and recurse into a node;
                // every other part must be an IStatusBarItemComponent or the cast throws.
                if (viewPart.Component.ComponentKey == StatusBarRegionBuilder.Key)
                {
                    var item = CreateNodeViewModel(viewPart, context);
                    // Empty nested regions come back as null and are skipped.
                    if (item != null)
                        list.Add(item);
                }
                else
                {
                    var component = (IStatusBarItemComponent)viewPart.Component;
                    HandleLeftSeparator(list, component, context);
                    var item = new StatusBarItemViewModel(component);
                    list.Add(item);
                }
            }
            return new StatusBarLeafViewModel(list);
        }
 
        private static void HandleLeftSeparator(List<IGenericStatusBarViewModel> items, IStatusBarItemComponent component, SeparatorContext context)
        {
            // A separator goes before an item when the item is Thick or the previous item was
            // Thick, except for the first item visited. Example: styles Thin, Thick, Thin give
            // Thin | Thick | Thin; Thin, Thin give no separator.
            if (context.IsFirst)
                context.IsFirst = false;
            else if (component.Style == Constants.RegionStyle.Thick || context.IsTrailingSeparator)
                items.Add(new StatusBarSeparatorViewModel());
            // Records whether this item wants a separator after it; the next item reads this even
            // across leaves and nested nodes.
            context.IsTrailingSeparator = component.Style == Constants.RegionStyle.Thick;
        }

        private static IStatusBarNodeViewModel CreateNodeViewModel(IViewPart rootPart, SeparatorContext context)
        {
            // Null marks an empty region, and callers skip it.
            if (!rootPart.Items.Any())
                return null;

            var leftItems = new List<IViewPart>();
            var rightItems = new List<IViewPart>();
            var items = new List<IViewPart>();

            foreach (var viewPart in rootPart.Items)
            {
                if (viewPart.Component.ComponentKey == StatusBarRegionBuilder.LeftBarKey)
                {
                    // Bar containers are flattened: their children are laid out, not the container
                    // itself.
                    leftItems.AddRange(viewPart.Items);
                }
                else if (viewPart.Component.ComponentKey == StatusBarRegionBuilder.RightBarKey)
                {
                    rightItems.AddRange(viewPart.Items);
                }
                else
                {
                    items.Add(viewPart);
                }
            }

            // Both lists are reversed and the loose items are appended after the right-bar items.
            // Example: right bar R1, R2 and loose items A, B give R2, R1, B, A.
            items.Reverse();
            rightItems.Reverse();
            rightItems.AddRange(items);

            // Left is built before right, so separator state flows from the last left item into
            // the first right item.
            var left = CreateLeafViewModel(leftItems, context);
            var right = CreateLeafViewModel(rightItems, context);
            return new StatusBarNodeViewModel(left, right);
        }

        private sealed class SeparatorContext
        {
            public SeparatorContext()
            {
                IsFirst = true;
                IsTrailingSeparator = false;
            }

            public bool IsFirst { get; set; }

            public bool IsTrailingSeparator { get; set; }
        }

        private sealed class StatusBarComponentPart : IContentComponentPart
        {
            private readonly IStatusBarViewModel _viewModel;
            /// <summary>
            /// The template is looked up once per part, keyed by the view model interface type.
            /// </summary>
            private readonly System.Windows.DataTemplate _template;

            public StatusBarComponentPart(IStatusBarViewModel viewModel)
            {
                _viewModel = viewModel;
                _template = ComponentBuilderStepExtensions.GetDataTemplate(typeof(IStatusBarViewModel));
            }

            public object Content
            {
                get { return _viewModel; }
                // Assignments are ignored; content and template are fixed at construction.
                set { }
            }

            public System.Windows.DataTemplate ContentTemplate
            {
                get { return _template; }
                set { }
            }

            public void Dispose()
            {
                _viewModel?.Dispose();
            }
        }
    }
}
