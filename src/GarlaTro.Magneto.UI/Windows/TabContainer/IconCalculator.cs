/*
 * Keeps the container window's icon in step with its tab components. When exactly one icon part is
 * present and it has an icon, the window shows that icon; otherwise it shows the container
 * component's own icon. Each tab gets a ComponentPropertyObserver whose IconChanged handler calls
 * OnComponentIconChanged. That method bumps the shared version, evaluates GetIcon over the parts
 * and applies the result on the UI scheduler through OwnerTabContainerComponentContext. The
 * container also has its own observer, which is bound only when the fallback icon is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal class IconCalculator : BaseComponentCountHandlerItem<IIconComponentPart>
    {
        private readonly OwnerTabContainerComponentContext                  _containerComponentContext;
        /// <summary>
        /// Observer on the container component, which is passed in as an icon part. It is bound
        /// from GetIcon, so the container's IconChanged events only start triggering recomputation
        /// after the fallback path has run at least once.
        /// </summary>
        private readonly ComponentPropertyObserver                          _containerComponentIconToken;

        public IconCalculator(IMagnetoWindowComponent containerComponent, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
        {
            _containerComponentContext = new OwnerTabContainerComponentContext(containerComponent, backgroundTaskFactory, uiTaskFactory);
            _containerComponentIconToken = new ComponentPropertyObserver(this, containerComponent);
        }

        public override IComponentPropertyObserver CreateObserverForComponent(IMagnetoTabComponent component)
        {
            return new ComponentPropertyObserver(this, component);
        }

        public override Task OnComponentRemoved(IMagnetoTabComponent component, IComponentPropertyObserver observer)
        {
            // Recomputes only when the evaluated count is exactly 1. For any other count, a
            // completed TrueTask is returned and the window icon is left as it is.
            if (EvaluateCompositeComponentValue(x => x.Count) == 1)
            {
                return OnComponentIconChanged();
            }
            return ThreadingExtensions.TrueTask;
        }

        public override void Dispose()
        {
            base.Dispose();
            _containerComponentIconToken.Dispose();
        }

        private Task OnComponentIconChanged()
        {
            // Incrementing before evaluating makes any earlier pending UI update stale. If two
            // changes take versions 5 and 6, the update carrying 5 finds the version at 6 and does
            // nothing.
            var version = _containerComponentContext.IncrementVersion();
            var newIcon = EvaluateCompositeComponentValue(GetIcon);
            return _containerComponentContext.ExecuteOnUiIfNotStaleAsync(c => c.Window.Icon = newIcon, version);
        }

        private ImageSource GetIcon(List<IIconComponentPart> componentMap)
        {
            if (componentMap.Count == 1)
            {
                var icon = componentMap.Single().Icon;
                if (icon != null)
                {
                    return icon;
                }
            }
            _containerComponentIconToken.Bind();
            return _containerComponentContext.ContainerComponent.Icon;
        }

        private class ComponentPropertyObserver : IComponentPropertyObserver
        {
            private readonly IconCalculator _owner;
            private readonly Latch              _bindLatch = new Latch();
            private IIconComponentPart          _component;

            public ComponentPropertyObserver(IconCalculator owner, IIconComponentPart component)
            {
                _owner          = owner;
                _component          = component;
            }

            public Task Subscribe()
            {
                Bind();
                return OnIconChanged();
            }

            public void Dispose()
            {
                // Exchanging to null means a second Dispose finds null and does not unsubscribe
                // again.
                var component = Interlocked.Exchange(ref _component, null);
                if (component != null)
                {
                    component.IconChanged -= OnIconChanged;
                }
            }
            public void Bind()
            {
                if (_bindLatch.TryEnter())
                {
                    _component.IconChanged += OnIconChanged;
                }
            }

            private void OnIconChanged(object sender, PropertyChangedEventArgs<ImageSource> args)
            {
                OnIconChanged();
            }

            private Task OnIconChanged()
            {
                return _owner.OnComponentIconChanged();
            }
        }
    }
}
