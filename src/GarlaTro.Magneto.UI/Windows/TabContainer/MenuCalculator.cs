/*
 * Chooses which tab component supplies the container window's header menu, then copies that menu's
 * content and template onto the window. Each tab's ComponentPropertyObserver listens for
 * IsActiveChanged and MenuChanged. Any of those events, a new subscription or a removed component
 * calls OnWindowMenuChanged. That method bumps the shared version, evaluates CalculateMenu over
 * the tabs and applies the result on the UI scheduler, where an update whose version has been
 * overtaken is skipped. The last chosen tab is remembered, so the menu stays put when no tab is
 * active.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Threading;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using System.Collections.Generic;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal class MenuCalculator : BaseComponentCountHandlerItem<IMagnetoTabComponent>
    {
        private readonly OwnerTabContainerComponentContext _containerComponentContext;
        /// <summary>
        /// Last tab chosen by CalculateMenu; it is read and written only there.
        /// </summary>
        private IMagnetoTabComponent                       _lastActiveTab;

        public MenuCalculator(IMagnetoWindowComponent containerComponent, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(containerComponent,"containerComponent");
            Guard.ArgumentIsNotNull(backgroundTaskFactory,"backgroundTaskFactory");
            Guard.ArgumentIsNotNull(uiTaskFactory,"uiTaskFactory");
            _containerComponentContext = new OwnerTabContainerComponentContext(containerComponent, backgroundTaskFactory, uiTaskFactory);
        }

        public override IComponentPropertyObserver CreateObserverForComponent(IMagnetoTabComponent component)
        {
            return new ComponentPropertyObserver(this, component);
        }

        public override Task OnComponentRemoved(IMagnetoTabComponent component, IComponentPropertyObserver observer)
        {
            // Every removal recomputes, since the removed tab may have been the one supplying the
            // menu.
            return OnWindowMenuChanged();
        }

        private Task OnWindowMenuChanged()
        {
            var version = _containerComponentContext.IncrementVersion();
            var menuController = EvaluateCompositeComponentValue(CalculateMenu);
            return _containerComponentContext.ExecuteOnUiIfNotStaleAsync(c =>
                                                                         {
                                                                             // With no chosen tab, or a tab without a
                                                                             // MenuComponentPart, both header properties are
                                                                             // cleared so that no menu from an earlier tab
                                                                             // remains.
                                                                             if (menuController != null && menuController.MenuComponentPart != null)
                                                                             {
                                                                                 c.Window.HeaderContent = menuController.MenuComponentPart.Content;
                                                                                 c.Window.HeaderContentTemplate = menuController.MenuComponentPart.ContentTemplate;
                                                                             }
                                                                             else
                                                                             {
                                                                                 c.Window.HeaderContent = null;
                                                                                 c.Window.HeaderContentTemplate = null;
                                                                             }
                                                                         }, version);
        }

        private IMenuComponentController CalculateMenu(List<IMagnetoTabComponent> arg)
        {
            // Order of preference: the first active tab, then the remembered tab if it is still in
            // the list, then the first tab. For tabs A, B, C where B was last active and none is
            // active now, B is kept. If B has been removed, A is chosen and remembered. An empty
            // list yields null and clears the memory.
            var activeTab = arg.FirstOrDefault(x => x.IsActive);
            if (activeTab != null)
            {
                _lastActiveTab = activeTab;
                return activeTab;
            }

            if (_lastActiveTab != null && arg.Contains(_lastActiveTab))
            {
                return _lastActiveTab;
            }
            _lastActiveTab = arg.FirstOrDefault();
            return _lastActiveTab;
        }

        private class ComponentPropertyObserver : IComponentPropertyObserver
        {
            private readonly MenuCalculator _owner;
            private readonly Latch                                  _bindLatch = new Latch();
            private IMagnetoTabComponent _component;

            public ComponentPropertyObserver(MenuCalculator owner, IMagnetoTabComponent component)
            {
                _owner = owner;
                _component          = component;
            }

            public Task Subscribe()
            {
                Bind();
                // Subscribing also recomputes right away, so a newly added tab is considered at
                // once.
                return OnChanged();
            }

            public void Dispose()
            {
                // Exchanging to null makes a repeated Dispose skip the unsubscription.
                var component = Interlocked.Exchange(ref _component, null);
                if (component != null)
                {
                    component.IsActiveChanged -= OnIsActiveChanged;
                    component.MenuChanged -= OnMenuChanged;
                }
            }

            private void Bind()
            {
                // Both events are attached only when the latch is entered.
                if (_bindLatch.TryEnter())
                {
                    _component.IsActiveChanged += OnIsActiveChanged;
                    _component.MenuChanged += OnMenuChanged;
                }
            }

            private void OnMenuChanged(object sender, PropertyChangedEventArgs<IModifiableContentComponentPart> e)
            {
                OnChanged();
            }

            private void OnIsActiveChanged(object sender, PropertyChangedEventArgs<bool> propertyChangedEventArgs)
            {
                OnChanged();
            }

            private Task OnChanged()
            {
                return _owner.OnWindowMenuChanged();
            }
        }
    }
}
