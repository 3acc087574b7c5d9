/*
 * Keeps a container window's title in step with the titles of the tab components it hosts. A
 * ComponentPropertyObserver is made for the container itself and one for each hosted component; an
 * initial subscription, any title change, or a removal that leaves one component all lead to
 * OnComponentTitleChanged. That method takes a new context version, computes the title on the
 * calling thread and then applies it on the UI thread through the container context. With one
 * component its own title is used unless the container title is overridden; with any other count
 * the multi-component provider builds one, and results flagged as generated are written back as
 * the container's title override.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Calculates the title for a container by quering the title component parts of hosted <see cref="IMagnetoTabComponent"/>.
    /// </summary>
    internal class TitleCalculator : BaseComponentCountHandlerItem<ITitleComponentPart>
    {
        private static readonly ILog Logger = LogManager.GetLogger<TitleCalculator>();
        private readonly IMultiComponentTitleProvider _multiComponentTitleProvider;
        private readonly IWindowTitlePostfixCalculator _windowTitlePostfixCalculator;
        private readonly OwnerTabContainerComponentContext _containerComponentContext;
        /// <summary>
        /// Observer bound to the container component itself, so a title change on the container
        /// also triggers recalculation; it is disposed together with the calculator.
        /// </summary>
        private readonly ComponentPropertyObserver _containerComponentTitleToken;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;

        public TitleCalculator(
            IMagnetoWindowComponent containerComponent, 
            TaskFactory backgroundTaskFactory,
            TaskFactory uiTaskFactory, 
            IMultiComponentTitleProvider multiComponentTitleProvider,
            IWindowTitlePostfixCalculator windowTitlePostfixCalculator,
            IWindowsTitleRegistry windowsTitleRegistry)
        {
            Guard.ArgumentIsNotNull(containerComponent, "containerComponent");
            Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");
            Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");
            Guard.ArgumentIsNotNull(multiComponentTitleProvider, "multiComponentTitleProvider");
            Guard.ArgumentIsNotNull(windowTitlePostfixCalculator, "windowTitlePostfixCalculator");
            Guard.ArgumentIsNotNull(windowsTitleRegistry, "windowsTitleRegistry");
            this._multiComponentTitleProvider = multiComponentTitleProvider;
            this._windowTitlePostfixCalculator = windowTitlePostfixCalculator;
            this._windowsTitleRegistry = windowsTitleRegistry;


            this._containerComponentContext = new OwnerTabContainerComponentContext(containerComponent, backgroundTaskFactory, uiTaskFactory);
            this._containerComponentTitleToken = new ComponentPropertyObserver(this, containerComponent);
        }

        public override IComponentPropertyObserver CreateObserverForComponent(IMagnetoTabComponent component)
        {
            return new ComponentPropertyObserver(this, component);
        }

        public override Task OnComponentRemoved(IMagnetoTabComponent component, IComponentPropertyObserver observer)
        {
            // Only a removal that leaves exactly one title part recalculates here; for example,
            // going from two tabs to one gives a count of 1, so the remaining tab's title replaces
            // the generated multi-tab title, while other counts return a completed task.
            return this.EvaluateCompositeComponentValue(x => x.Count) == 1
                ? this.OnComponentTitleChanged()
                : ThreadingExtensions.TrueTask;
        }

        public override void Dispose()
        {
            base.Dispose();
            this._containerComponentTitleToken.Dispose();
        }

        // There is no guarantee that this method will execute on the current UI thread; therefore do not call this on the application bootstrapper thread!
        private Task OnComponentTitleChanged()
        {           
            // Rebind if the controller was deactivated
            this._containerComponentTitleToken.Bind();
            // The new version is passed to ExecuteOnUiIfNotStaleAsync, so the context can tell
            // this update apart from those started by later recalculations.
            var version = this._containerComponentContext.IncrementVersion(1);
            // The title is computed before the UI work is scheduled, so the UI delegate only
            // applies a value that has already been captured.
            var componentTitleResult = this.EvaluateCompositeComponentValue(this.GetTitle);

            return this._containerComponentContext.ExecuteOnUiIfNotStaleAsync(
                c =>
                {
                    // The registry may adjust the requested title for this window key; the coerced
                    // value, not the raw one, is what is shown and stored.
                    var title = this._windowsTitleRegistry.CoerceAndSetRunning(
                        c.ComponentKey,
                        componentTitleResult.Title);

                    if (componentTitleResult.Generated)
                    {
                        this._containerComponentContext.ContainerComponent.SetTitleOverride(title);
                    }

                    var titlePostFix = this._windowTitlePostfixCalculator.GetTitlePostfix(c.Window);

                    c.Title = title;
                    c.Window.Title = title;
                    // A blank or whitespace-only postfix is normalized to null, so the window gets
                    // no postfix instead of an empty one.
                    c.Window.TitlePostfix = string.IsNullOrWhiteSpace(titlePostFix) ? 
                        null : titlePostFix;
                },
                version);
        }

        private GenerateTitleResult GetTitle(ICollection<ITitleComponentPart> componentMap)
        {
            // With a single part the fallback chain is the tab's title, then the container's
            // title, then an empty string, so a null title never reaches the registry.
            if (componentMap.Count == 1)
            {
                if (this._containerComponentContext.ContainerComponent.IsTitleOverriden)
                {
                    return new GenerateTitleResult(this._containerComponentContext.ContainerComponent.Title, true);
                }

                return new GenerateTitleResult(componentMap.Single().Title ?? this._containerComponentContext.ContainerComponent.Title ?? string.Empty, false);
            }

            // Any count other than one, including zero, is handed to the multi-component provider,
            // which works from the container component rather than from the map.
            return this._multiComponentTitleProvider.GenerateTitle(this._containerComponentContext.ContainerComponent);
        }

        private class ComponentPropertyObserver : IComponentPropertyObserver
        {
            private readonly TitleCalculator _owner;
            private ITitleComponentPart _component;
            /// <summary>
            /// The latch lets Bind attach the TitleChanged handler at most once per observer, so
            /// the repeated Bind calls from Subscribe and OnComponentTitleChanged do not stack
            /// handlers or multiply recalculations.
            /// </summary>
            private readonly Latch _bindLatch = new Latch();

            public ComponentPropertyObserver(TitleCalculator owner, ITitleComponentPart component)
            {
                this._owner = owner;
                this._component = component;
            }

            public Task Subscribe()
            {
                this.Bind();
                return this.OnTitleChanged();
            }

            public void Dispose()
            {
                // Exchange clears the field atomically, so repeated or concurrent Dispose calls
                // detach the handler only once.
                var component = Interlocked.Exchange(ref this._component, null);
                if (component != null)
                {
                    component.TitleChanged -= this.OnTitleChanged;
                }
            }

            public void Bind()
            {
                if (this._bindLatch.TryEnter())
                {
                    this._component.TitleChanged += this.OnTitleChanged;
                }
            }

            /// <summary>
            /// The event handler drops the returned task; the recalculation runs without being
            /// awaited.
            /// </summary>
            private void OnTitleChanged(object sender, PropertyChangedEventArgs<string> args)
            {
                this.OnTitleChanged();
            }

            private Task OnTitleChanged()
            {
                return this._owner.OnComponentTitleChanged();
            }
        }
    }
}
