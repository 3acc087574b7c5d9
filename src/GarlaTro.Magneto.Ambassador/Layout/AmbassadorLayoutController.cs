/*
 * Converts between the UI layout controller's UiComponentLayout records and the ambassador's
 * BaseAmbassadorComponentLayout records, in both directions. Reading fetches the UI layout, then
 * asynchronously reads each component's container window state and wraps the serialized component,
 * adding the window layout when that read succeeds. Loading goes the other way: each wrapped
 * string is deserialized and re-keyed if the ambassador changed its keys, and the whole array is
 * then handed to the UI layout controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.Ambassador.Layout
{
    internal sealed class AmbassadorLayoutController : IAmbassadorLayoutController
    {
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");
        private readonly TaskFactory _taskFactory;
        private readonly IStateHandler<WindowLayout> _windowStateHandler;
        private readonly ILayoutController _layoutController;
        private readonly ISerializer _serializer;

        public AmbassadorLayoutController(IStateHandler<WindowLayout> windowStateHandler, ILayoutController layoutController, ISerializer serializer, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            Guard.ArgumentIsNotNull(windowStateHandler, "windowStateHandler");
            Guard.ArgumentIsNotNull(serializer, "serializer");
            Guard.ArgumentIsNotNull(layoutController, "layoutController");

            _windowStateHandler = windowStateHandler;
            _layoutController = layoutController;
            _serializer = serializer;
            _taskFactory = taskFactory;
        }

        public Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync()
        {
            // Reading task.Result inside the continuation rethrows any fault from the inner layout
            // fetch, so the returned task faults too; Unwrap flattens the nested task produced by
            // DecorateLayoutAsync.
            return _layoutController.GetLayoutAsync()
                .ContinueWith(task => DecorateLayoutAsync(task.Result), _taskFactory)
                .Unwrap<BaseAmbassadorComponentLayout[]>(_taskFactory.Scheduler);
        }

        public Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components)
        {
            // Every component is deserialized before anything is loaded, so one bad entry aborts
            // the whole load and the inner controller receives nothing.
            UiComponentLayout[] uiComponentLayouts = new UiComponentLayout[components.Length];

            for (int i = 0; i < components.Length; i++)
            {
                BaseAmbassadorComponentLayout component = components[i];

                try
                {
                    var layout = _serializer.DeserializeFromString<UiComponentLayout>(component.ComponentLayout);

                    // The ambassador's keys and correlation id win over those stored inside the
                    // serialized layout; for example, a layout saved under region A but now listed
                    // under region B is recreated for region B.
                    if (layout.ComponentKey != component.ComponentKey || layout.RegionKey != component.RegionKey || layout.CorrelationId != component.CorrelationId)
                    {
                        //ok, fix updated layouts (layout info updated by ambassador)
                        layout = layout.Create(component.ComponentKey, component.RegionKey, component.CorrelationId);
                    }

                    uiComponentLayouts[i] = layout;
                }
                catch (Exception e)
                {
                    // The raw layout string is logged before rethrowing so that the offending
                    // payload can be inspected.
                    Logger.ErrorFormat("Error while deserializing UiComponentLayout from{0}{1}", e, Environment.NewLine, component.ComponentLayout);
                    throw;
                }

            }

            return _layoutController.LoadLayoutAsync(uiComponentLayouts);
        }

        private Task<BaseAmbassadorComponentLayout[]> DecorateLayoutAsync(IEnumerable<UiComponentLayout> components)
        {
            var tasks = new List<Task<BaseAmbassadorComponentLayout>>();
            foreach (UiComponentLayout component in components)
            {
                var decorateLayoutAsync = DecorateLayoutAsync(component);
                tasks.Add(decorateLayoutAsync);
            }

            // ContinueWhenAll throws on an empty task array, so an empty layout yields an empty
            // result directly.
            if (tasks.Count == 0)
            {
                return new BaseAmbassadorComponentLayout[0].FromValue();
            }
            // Results keep the order of the input components because the task array is built in
            // enumeration order.
            return _taskFactory.ContinueWhenAll(tasks.ToArray(), task => task.Select(x => x.Result).ToArray());
        }

        private Task<BaseAmbassadorComponentLayout> DecorateLayoutAsync(UiComponentLayout component)
        {
            // A failed window state read is not propagated; that component falls back to a plain
            // layout without window information.
            return _windowStateHandler.ReadAsync(component.ComponentContainerState)
                .ContinueWith(task => task.Exception != null ? CreateAmbassadorComponent(component) : CreateWindowAmbassadorComponent(component, task.Result), _taskFactory);
        }

        private BaseAmbassadorComponentLayout CreateAmbassadorComponent(UiComponentLayout component)
        {
            // Both factories embed the full serialized UiComponentLayout, which LoadLayoutAsync
            // later deserializes.
            return new AmbassadorComponentLayout(component.ComponentKey,
                                                 component.RegionKey,
                                                 component.FactoryKey,
                                                 _serializer.SerializeToString(component),
                                                 component.CorrelationId);
        }

        private BaseAmbassadorComponentLayout CreateWindowAmbassadorComponent(UiComponentLayout component, WindowLayout windowLayout)
        {
            return new WindowAmbassadorComponentLayout(component.ComponentKey, component.RegionKey, component.FactoryKey, _serializer.SerializeToString(component), windowLayout, component.CorrelationId);
        }
    }
}
