/*
 * Adapts controller calls to the version-one Ambassador proxy. Each UiKey argument becomes a
 * UiKeyMessage1 holding its string form, and layouts become serializer strings. The proxy's result
 * task is continued on the injected scheduler, where the reply message is turned back into a
 * UiKey, bool or layout array. LoadLayoutAsync and ShutdownApplicationAsync hand back the proxy
 * task unchanged, so their completion does not go through that scheduler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration.Version1
{
    // GarlaTro.Magneto.MissionControl holds messages of the same names; the Ambassador proxy takes its own.
    using BooleanMessage1 = GarlaTro.Magneto.Ambassador.BooleanMessage1;
    using UiKeyMessage1 = GarlaTro.Magneto.Ambassador.UiKeyMessage1;

    internal sealed class AmbassadorController1Adapter : IAmbassadorController
    {
        private readonly IAmbassador1Proxy _proxy;
        /// <summary>
        /// Every result-converting continuation runs on this scheduler. Because each conversion
        /// reads task.Result, a faulted or cancelled proxy call makes the returned task fault with
        /// an AggregateException.
        /// </summary>
        private readonly System.Threading.Tasks.TaskScheduler _scheduler;
        private readonly ISerializer _serializer;

        public AmbassadorController1Adapter(IAmbassador1Proxy proxy, ISerializer serializer, System.Threading.Tasks.TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(proxy, "proxy", null);
            Guard.ArgumentIsNotNull(scheduler, "scheduler", null);
            Guard.ArgumentIsNotNull(serializer, "serializer", null);

            _proxy = proxy;
            _serializer = serializer;
            _scheduler = scheduler;
        }

        public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId)
        {
            var entryPoint = EntyPointMessage1.NewBuilder()
                .SetEntryPointKey(FromUiKey(entryPointComponentKey))
                .SetCorrelationId(FromUiKey(correlationId))
                .Build();

            return _proxy.OpenViewFromEntryPoint1(entryPoint).ContinueWith(task => UiKey.Create(task.Result.Value), _scheduler);
        }

        public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId, string serializedInnerLayout)
        {
            var request = OpenViewFromEntryPointRequestMessage1.NewBuilder()
                .SetEntryPoint(EntyPointMessage1.NewBuilder()
                    .SetEntryPointKey(FromUiKey(entryPointComponentKey))
                    .SetCorrelationId(FromUiKey(correlationId))
                    .Build())
                .SetSerializedState(serializedInnerLayout)
                .Build();

            // Unlike the two-argument overload, this request wraps the entry point together with
            // the serialized inner layout and gives the proxy a five-minute timeout.
            return _proxy.OpenViewFromEntryPoint2(request, TimeSpan.FromMinutes(5)).ContinueWith(task => UiKey.Create(task.Result.Value), _scheduler);
        }

        public Task<bool> BringToFront(UiKey componentKey)
        {
            var key = UiKeyMessage1.NewBuilder().SetValue(componentKey.ToString()).Build();
            return _proxy.BringToFront1(key).ContinueWith(task => task.Result.Value, _scheduler);
        }

        public Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components)
        {
            Guard.ArgumentIsNotNull(components, "components", null);

            // Each component is serialized on its own, so the message carries one string per
            // component in the same order; an empty array sends an empty collection.
            var componentLayouts = new string[components.Length];

            for (var i = 0; i < components.Length; i++)
            {
                componentLayouts[i] = _serializer.SerializeToString(components[i]);
            }

            var message = AmbassadorComponentLayoutCollectionMessage1.NewBuilder().SetItems(componentLayouts).Build();

            return _proxy.LoadLayout1(message);
        }

        public Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync()
        {
            // This mirrors LoadLayoutAsync: each returned string is deserialized back to a layout,
            // keeping the order the proxy reports.
            return _proxy.GetLayout1().ContinueWith(task => task.Result.Items.Select(_serializer.DeserializeFromString<BaseAmbassadorComponentLayout>).ToArray(), _scheduler);
        }

        public Task ShutdownApplicationAsync()
        {
            return _proxy.ShutdownApplication1();
        }

        /// <summary>
        /// Keys travel as their ToString text, and replies are turned back into keys with
        /// UiKey.Create on the reply's Value.
        /// </summary>
        private static UiKeyMessage1 FromUiKey(UiKey key)
        {
            return UiKeyMessage1.NewBuilder().SetValue(key.ToString()).Build();
        }
    }
}
