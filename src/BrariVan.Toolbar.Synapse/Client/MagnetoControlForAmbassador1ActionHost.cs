/*
 * Splits ambassador action-host calls between a registry of connected ambassadors and a legacy
 * host that is resolved lazily. Connect1 and Connect2 try to register the call's originator. Every
 * other method looks that originator up and either calls the matching consumer or forwards the
 * unchanged message and context to the legacy host, returning the legacy host's reply. An
 * originator's later calls are therefore handled here only after one of its Connect calls was
 * accepted. Handled calls send fixed replies: the shared void instance, a false boolean, one
 * related-apps group, or an empty observable. The class keeps no state beyond its two injected
 * dependencies.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Synapse.Client;
using global::BrariVan.Toolbar.Synapse.Client.Consume;
using global::BrariVan.Toolbar.Synapse.Client.Provide;
using System.Linq;
using GarlaTro.Magneto;
using GarlaTro.Magneto.Ambassador;
using System;

namespace BrariVan.Toolbar.Synapse.Client
{
    using VoidMessage1 = GarlaTro.Magneto.Ambassador.VoidMessage1;

    /// <summary>
    /// Routes each call by caller: if the originator is a registered ambassador, the call is
    /// handled here; otherwise it is forwarded unchanged to the legacy action host.
    /// </summary>
    internal sealed class MagnetoControlForAmbassador1ActionHost : IMissionControlForAmbassador1ActionHost
    {
        /// <summary>
        /// Title of the single group built by both GetRelatedApplications methods, so for handled
        /// calls the caller sees exactly this text as the group title.
        /// </summary>
        private const string RelatedAppsGroupName = "Related apps";
        /// <summary>
        /// One logger is shared by all instances. Each method writes a debug line naming the path
        /// it took, with a Legacy prefix when forwarding, so the logs show which host served each
        /// call.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<MagnetoControlForAmbassador1ActionHost>();

        /// <summary>
        /// Registry keyed by invocation originator and used by every method. Connect1 and Connect2
        /// write to it through TryAddConnectedAmbassador, and all other methods read it through
        /// TryGetMagnetoAmbassadorConsumer.
        /// </summary>
        private readonly IMagnetoAmbassadorsConsumer _magnetoAmbassadorsConsumer;
        /// <summary>
        /// Lazy so the legacy provider is only resolved the first time a call actually falls
        /// through to it.
        /// </summary>
        private readonly Lazy<ILegacyMissionControlForAmbassadorActionHostProvider> _legacyActionHostProvider;

        /// <summary>
        /// Only stores the two dependencies. Neither the registry nor the lazy Value is touched
        /// here, so building this host never resolves the legacy provider. No null checks are made,
        /// so a null dependency first shows up on the first call that uses it.
        /// </summary>
        public MagnetoControlForAmbassador1ActionHost(
            IMagnetoAmbassadorsConsumer magnetoAmbassadorsConsumer,
            Lazy<ILegacyMissionControlForAmbassadorActionHostProvider> legacyActionHostProvider)
        {
            _magnetoAmbassadorsConsumer = magnetoAmbassadorsConsumer;
            _legacyActionHostProvider = legacyActionHostProvider;
        }

        /// <summary>
        /// Registers the caller and acknowledges it, or forwards the call to the legacy host.
        /// Example: originator A sends instance id X. If the registry accepts the pair (A, X), the
        /// reply is VoidMessage1.Instance and later calls from A can be handled here. If it
        /// refuses, the reply from the legacy Connect1 is returned instead.
        /// </summary>
        public async Task<VoidMessage1> Connect1(ApplicationMessage1 message, IInvocationContext invocationContext)
        {
            // Both arguments go through Guard before the originator or any message field is read.
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // The originator, not the message, is the registration key; later calls are routed by
            // looking up the same originator.
            var ambassadorInstanceId = message.ApplicationInstanceId;
            // One call both tests and registers, so there is no separate lookup before it, and its
            // boolean result alone picks the path.
            var isAccepted = _magnetoAmbassadorsConsumer.TryAddConnectedAmbassador(
                invocationContext.Originator,
                ambassadorInstanceId);
            // A refused registration means this caller is served by the legacy host for this call.
            if (isAccepted)
            {
                Log.DebugFormat("Connect1: ApplicationInstanceId={0}, ProcessId={1}", message.ApplicationInstanceId, message.ProcessId);
                // The shared Instance is returned rather than a newly built message, and nothing
                // else is sent back to the ambassador.
                return VoidMessage1.Instance;
            }

            // Logged before forwarding, so the line appears even if the legacy call then throws.
            Log.DebugFormat("Legacy Connect1: ApplicationInstanceId={0}, ProcessId={1}", message.ApplicationInstanceId, message.ProcessId);
            // ConfigureAwait(false) avoids resuming on the caller's context; the legacy result is
            // returned as is.
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.Connect1(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Same routing as Connect1 for the newer message shape.
        /// </summary>
        public async Task<VoidMessage1> Connect2(ApplicationMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // Same pairing as Connect1: the originator is the key that later lookups use, so a
            // caller that connected through either version is found by the same
            // TryGetMagnetoAmbassadorConsumer call in other methods.
            var ambassadorInstanceId = message.ApplicationInstanceId;
            var isAccepted = _magnetoAmbassadorsConsumer.TryAddConnectedAmbassador(
                invocationContext.Originator,
                ambassadorInstanceId);

            if (isAccepted)
            {
                Log.DebugFormat("Connect2: ApplicationInstanceId={0}, ProcessId={1}", message.ApplicationInstanceId, message.ProcessId);
                return VoidMessage1.Instance;
            }

            Log.DebugFormat("Legacy Connect2: ApplicationInstanceId={0}, ProcessId={1}", message.ApplicationInstanceId, message.ProcessId);
            // Forwarded to the legacy Connect2 rather than Connect1, so the legacy side receives
            // the same message version.
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.Connect2(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// The message value is passed straight through as the application key of the closed
        /// component.
        /// </summary>
        public async Task<VoidMessage1> OnCloseComponent1(UiKeyMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // Read before the lookup but used only on the handled path. The legacy host gets the
            // whole message instead.
            var appKey = message.Value;
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat("OnCloseComponent1: UiKey={0}", message.Value);
                // Not awaited. The reply is returned once OnCloseComponent returns, and it does
                // not depend on what that call did.
                magnetoAmbassadorConsumer.OnCloseComponent(appKey);
                return VoidMessage1.Instance;
            }

            Log.DebugFormat("Legacy OnCloseComponent1: UiKey={0}", message.Value);
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.OnCloseComponent1(message, invocationContext).ConfigureAwait(false);
        }

        public async Task<VoidMessage1> OnOpenComponent1(ComponentMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // The correlation id identifies the component instance; OnCloseComponent1 only
            // receives the key, not this id.
            var appKey = message.ComponentKey.Value;
            // Both values are read before the lookup. The legacy path passes on the original
            // message, not these extracted values.
            var instanceId = message.CorrelationId.Value;
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                // On this path FactoryKey, OwnerKey and RegionKey are read only for this log line.
                // If the format changes, the six arguments must stay in the same order as the
                // numbered placeholders.
                Log.DebugFormat(
                    "OnOpenComponent: ComponentKey={0}, CorrelationId={1}, FactoryKey={2}, IsRestoredFromLayout={3}, OwnerKey={4}, RegionKey={5}",
                    message.ComponentKey.Value,
                    message.CorrelationId.Value,
                    message.FactoryKey.Value,
                    message.IsRestoredFromLayout,
                    message.OwnerKey.Value,
                    message.RegionKey.Value);
                // Only key and correlation id are used; factory, owner, region and restore flag
                // are only logged.
                magnetoAmbassadorConsumer.OnOpenComponent(appKey, instanceId);
                return VoidMessage1.Instance;
            }

            // Reads the same six fields as the handled log line, so the two lines can be compared
            // field by field.
            Log.DebugFormat(
                "Legacy OnOpenComponent: ComponentKey={0}, CorrelationId={1}, FactoryKey={2}, IsRestoredFromLayout={3}, OwnerKey={4}, RegionKey={5}",
                message.ComponentKey.Value,
                message.CorrelationId.Value,
                message.FactoryKey.Value,
                message.IsRestoredFromLayout,
                message.OwnerKey.Value,
                message.RegionKey.Value);
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.OnOpenComponent1(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Same as OnOpenComponent1; the extra root region key is only logged.
        /// </summary>
        public async Task<VoidMessage1> OnOpenComponent2(ComponentMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // Extracted the same way as in OnOpenComponent1. The consumer receives identical
            // arguments and cannot tell the two message versions apart.
            var appKey = message.ComponentKey.Value;
            var instanceId = message.CorrelationId.Value;
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat(
                    "OnOpenComponent2: ComponentKey={0}, CorrelationId={1}, FactoryKey={2}, IsRestoredFromLayout={3}, OwnerKey={4}, RegionKey={5}, RootRegionKey={6}",
                    message.ComponentKey.Value,
                    message.CorrelationId.Value,
                    message.FactoryKey.Value,
                    message.IsRestoredFromLayout,
                    message.OwnerKey.Value,
                    message.RegionKey.Value,
                    message.RootRegionKey.Value);
                magnetoAmbassadorConsumer.OnOpenComponent(appKey, instanceId);
                return VoidMessage1.Instance;
            }

            Log.DebugFormat(
                "Legacy OnOpenComponent2: ComponentKey={0}, CorrelationId={1}, FactoryKey={2}, IsRestoredFromLayout={3}, OwnerKey={4}, RegionKey={5}, RootRegionKey={6}",
                message.ComponentKey.Value,
                message.CorrelationId.Value,
                message.FactoryKey.Value,
                message.IsRestoredFromLayout,
                message.OwnerKey.Value,
                message.RegionKey.Value,
                message.RootRegionKey.Value);
            // Forwarded to the legacy OnOpenComponent2 with the original version-2 message, so on
            // this path the root region key does reach the legacy host.
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.OnOpenComponent2(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Window handle is passed as an IntPtr together with the restore-from-layout flag.
        /// </summary>
        public async Task<BooleanMessage1> OnOpenWindowComponent1(WindowComponentMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // The keys come from the nested Component part of the message, while the handle and
            // the title come from its top level.
            var appKey = message.Component.ComponentKey.Value;
            var instanceId = message.Component.CorrelationId.Value;
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                // The window title is only logged. The consumer receives the handle, not the
                // title.
                Log.DebugFormat("OnOpenWindowComponent1: ComponentKey={0}, WindowTitle={1}", message.Component.ComponentKey.Value, message.Window.Title);
                // Awaited, so the false reply is sent only after the consumer's task completes. An
                // exception from that task reaches the caller in place of the reply.
                await magnetoAmbassadorConsumer.OnOpenWindowComponent(
                    appKey,
                    instanceId,
                    new IntPtr(message.WindowHandle),
                    message.Component.IsRestoredFromLayout);
                // Handled calls always answer false, whatever the consumer did with the window.
                return BooleanMessage1.NewBuilder().SetValue(false).Build();
            }

            Log.DebugFormat("Legacy OnOpenWindowComponent1: ComponentKey={0}, WindowTitle={1}", message.Component.ComponentKey.Value, message.Window.Title);
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.OnOpenWindowComponent1(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Same handling as OnOpenWindowComponent1 for the second message version.
        /// </summary>
        public async Task<BooleanMessage1> OnOpenWindowComponent2(WindowComponentMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // Same extraction as version 1: only the Component keys, the restore flag and
            // WindowHandle reach the consumer, and no other field of this message version is
            // passed on.
            var appKey = message.Component.ComponentKey.Value;
            var instanceId = message.Component.CorrelationId.Value;
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat("OnOpenWindowComponent2: ComponentKey={0}, WindowTitle={1}", message.Component.ComponentKey.Value, message.Window.Title);
                // Identical consumer call to OnOpenWindowComponent1. Only the message type and the
                // legacy method differ.
                await magnetoAmbassadorConsumer.OnOpenWindowComponent(
                    appKey,
                    instanceId,
                    new IntPtr(message.WindowHandle),
                    message.Component.IsRestoredFromLayout);
                return BooleanMessage1.NewBuilder().SetValue(false).Build();
            }

            Log.DebugFormat("Legacy OnOpenWindowComponent2: ComponentKey={0}, WindowTitle={1}", message.Component.ComponentKey.Value, message.Window.Title);
            // The legacy host answers with its own BooleanMessage1, which is not bound to the
            // fixed false of the handled path.
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.OnOpenWindowComponent2(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Same handling as OnOpenWindowComponent1 for the third message version.
        /// </summary>
        public async Task<BooleanMessage1> OnOpenWindowComponent3(WindowComponentMessage3 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // Same Component-based extraction as the two earlier window versions.
            var appKey = message.Component.ComponentKey.Value;
            var instanceId = message.Component.CorrelationId.Value;
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat("OnOpenWindowComponent3: ComponentKey={0}, WindowTitle={1}", message.Component.ComponentKey.Value, message.Window.Title);
                await magnetoAmbassadorConsumer.OnOpenWindowComponent(
                    appKey,
                    instanceId,
                    new IntPtr(message.WindowHandle),
                    message.Component.IsRestoredFromLayout);
                // A new message is built on each call, and its value is false whatever the restore
                // flag or the handle.
                return BooleanMessage1.NewBuilder().SetValue(false).Build();
            }

            Log.DebugFormat("Legacy OnOpenWindowComponent3: ComponentKey={0}, WindowTitle={1}", message.Component.ComponentKey.Value, message.Window.Title);
            // Forwarded to the legacy OnOpenWindowComponent3 with the version-3 message unchanged.
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.OnOpenWindowComponent3(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// No argument guards here; a null invocation context fails on the Originator access
        /// instead.
        /// </summary>
        public async Task<VoidMessage1> SaveAndClose1(EntryPointInstanceCollectionMessage1 message, IInvocationContext invocationContext)
        {
            // The message is not read on the handled path, so its collection contents matter only
            // when the call is forwarded.
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                // For a registered ambassador nothing is saved or closed; the call is only
                // acknowledged.
                Log.DebugFormat("SaveAndClose1");
                return VoidMessage1.Instance;
            }

            Log.DebugFormat("Legacy SaveAndClose1");
            // The legacy host receives the collection unchanged, and its reply is returned.
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.SaveAndClose1(message, invocationContext).ConfigureAwait(false);
        }

        public async Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications1(ComponentMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            // Answered here only for a registered originator. For any other caller the legacy host
            // builds the whole reply, including its own groups.
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat("GetRelatedApplications1");
                // Read only on the handled path, unlike the open-component methods, which extract
                // their keys before the lookup.
                var instanceId = message.CorrelationId.Value;
                // Related apps are looked up by the component's correlation id, not its component
                // key.
                var relatedApps = magnetoAmbassadorConsumer.GetRelatedApps(instanceId);
                // All related apps go into one group with a fixed title; an empty result yields
                // one empty group.
                var group = ComponentRelatedApplicationGroupMessage1.NewBuilder()
                    .SetGroupTitle(RelatedAppsGroupName)
                    .SetGroupItems(relatedApps.Select(ToMessage))
                    .Build();
                // Example: two related apps, the second with a null icon, give one group titled
                // Related apps holding two items. Each item has its AppKey as identifier and its
                // DisplayName as title, and the second item has a zero-length icon. The reply
                // wraps that one group in a one-element array.
                return ComponentRelatedApplicationsMessage1.NewBuilder()
                    .SetGroupItems(new[] { group })
                    .Build();
            }

            Log.DebugFormat("Legacy GetRelatedApplications1");
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.GetRelatedApplications1(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Same as GetRelatedApplications1 for the second component message version.
        /// </summary>
        public async Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications2(ComponentMessage2 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat("GetRelatedApplications2");
                // Keyed by CorrelationId as in version 1. No other ComponentMessage2 field is used
                // on this path.
                var instanceId = message.CorrelationId.Value;
                var relatedApps = magnetoAmbassadorConsumer.GetRelatedApps(instanceId);
                var group = ComponentRelatedApplicationGroupMessage1.NewBuilder()
                    .SetGroupTitle(RelatedAppsGroupName)
                    .SetGroupItems(relatedApps.Select(ToMessage))
                    .Build();
                // Same reply type and shape as GetRelatedApplications1, so callers of either
                // version read the reply the same way.
                return ComponentRelatedApplicationsMessage1.NewBuilder()
                    .SetGroupItems(new[] { group })
                    .Build();
            }

            Log.DebugFormat("Legacy GetRelatedApplications2");
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.GetRelatedApplications2(message, invocationContext).ConfigureAwait(false);
        }

        public async Task<VoidMessage1> LaunchRelatedApplication1(RelatedApplicationIdentifierMessage1 message, IInvocationContext invocationContext)
        {
            Guard.ArgumentIsNotNull(message, nameof(message));
            Guard.ArgumentIsNotNull(invocationContext, nameof(invocationContext));

            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                // The identifier is logged and passed on as is, without checking it against the
                // apps that GetRelatedApps returned.
                Log.DebugFormat("LaunchRelatedApplication1: ApplicationIdentifier={0}", message.ApplicationIdentifier);
                // The identifier is the app key given as ApplicationIdentifier in ToMessage.
                await magnetoAmbassadorConsumer.LaunchRelatedApp(message.ApplicationIdentifier);
                // Returned only after the launch task completes. A failure in that task is
                // rethrown by await to the caller.
                return VoidMessage1.Instance;
            }

            Log.DebugFormat("Legacy LaunchRelatedApplication1: ApplicationIdentifier={0}", message.ApplicationIdentifier);
            return await _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.LaunchRelatedApplication1(message, invocationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Not async: both paths return an observable directly. This method never subscribes; the
        /// caller subscribes to whichever observable comes back.
        /// </summary>
        public IObservable<EntryPointInstanceProgressNotificationMessage1> GetEntryPointProgressNotifications1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            // Registered ambassadors get an empty sequence that completes at once, so no progress
            // is ever reported.
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat("GetEntryPointProgressNotifications1");
                return System.Reactive.Linq.Observable.Empty<EntryPointInstanceProgressNotificationMessage1>();
            }

            Log.DebugFormat("Legacy GetEntryPointProgressNotifications1");
            // The legacy provider is resolved here, when the method is called, before anyone
            // subscribes to the result.
            return _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.GetEntryPointProgressNotifications1(message, invocationContext);
        }

        /// <summary>
        /// As above: an empty observable for registered ambassadors, legacy notifications for
        /// everyone else.
        /// </summary>
        public IObservable<ApplicationInstanceProgressNotificationMessage1> GetApplicationProgressNotifications1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            // Same routing as GetEntryPointProgressNotifications1, for application progress
            // instead of entry-point progress.
            if (_magnetoAmbassadorsConsumer.TryGetMagnetoAmbassadorConsumer(
                invocationContext.Originator,
                out var magnetoAmbassadorConsumer))
            {
                Log.DebugFormat("GetApplicationProgressNotifications1");
                return System.Reactive.Linq.Observable.Empty<ApplicationInstanceProgressNotificationMessage1>();
            }

            Log.DebugFormat("Legacy GetApplicationProgressNotifications1");
            return _legacyActionHostProvider.Value.MissionControlForAmbassadorActionHost.GetApplicationProgressNotifications1(message, invocationContext);
        }

        /// <summary>
        /// A null icon is sent as an empty byte array, and sub items are always empty.
        /// </summary>
        private static ComponentRelatedApplicationItemMessage1 ToMessage(RelatedAppDescription relatedAppDescription)
        {
            // Maps one related app to a reply item. It is passed to Select, so it runs once per
            // app when that sequence is enumerated, not when Select is called.
            return ComponentRelatedApplicationItemMessage1.NewBuilder()
                .SetApplicationIdentifier(relatedAppDescription.AppKey)
                .SetApplicationTitle(relatedAppDescription.DisplayName)
                .SetIcon(relatedAppDescription.Icon ?? new byte[0])
                .SetSubItems(System.Linq.Enumerable.Empty<ComponentRelatedApplicationGroupMessage1>())
                .Build();
        }
    }
}
