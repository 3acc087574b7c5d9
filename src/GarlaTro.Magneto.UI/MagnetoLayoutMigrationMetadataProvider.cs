/*
 * Registers the converters and routes used to migrate saved window and content layout state
 * between state keys. Each converter type is registered as a singleton. Each
 * StateDataConverterBuilder then names a source key, a target key and, through a Prerequisite, the
 * converter for that route. Some routes come in pairs so data can move both ways; others, such as
 * the V1-to-V2 tabbed content upgrade, go in one direction only. In the shown code, each converter
 * is registered before the builders that refer to it.
 */
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Magneto.UI.State;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.StateSerialization.Builders;
using GarlaTro.UI.Contracts.Windows;
using WellKnownRemoteViewModelStateKeys = GarlaTro.Magneto.RemoteTabs.Contracts.WellKnowRemoteViewModelStateKeys;

namespace GarlaTro.Magneto.UI
{
    [ExcludeFromCodeCoverage]
    internal sealed class MagnetoLayoutMigrationMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            // Registered through a factory lambda instead of the generic overload, so this
            // delegate creates the instance.
            this.RegisterSingleton(() => new MagnetoWindowStateConverter());
            
            //migrating window layout data
            this.RegisterBuilder(new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownStateKeys.WindowLayoutKeyV1)
                .WithTargetKey(WellKnownMagnetoStateKeys.MagnetoWindowV1)
                .WithConverterPrerequisite(new Prerequisite<MagnetoWindowStateConverter>()));
            
            // Reverse of the route above, so layout stored under the Magneto window key can be
            // turned back into the generic window layout.
            this.RegisterBuilder( new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownMagnetoStateKeys.MagnetoWindowV1)
                .WithTargetKey(WellKnownStateKeys.WindowLayoutKeyV1)
                .WithConverterPrerequisite(new Prerequisite<MagnetoWindowStateConverter>()));

            this.RegisterSingleton<MagnetoWindowTabContainerStateJObjectSerializer>();

            // These two routes pair the Magneto window key with the same key retyped to JObject by
            // ChangeType, so one serializer turns the window state into a Newtonsoft JSON object
            // and back.
            this.RegisterBuilder(new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownMagnetoStateKeys.MagnetoWindowV1)
                .WithTargetKey(WellKnownMagnetoStateKeys.MagnetoWindowV1.ChangeType<Newtonsoft.Json.Linq.JObject>())
                .WithConverterPrerequisite(new Prerequisite<MagnetoWindowTabContainerStateJObjectSerializer>()));

            this.RegisterBuilder(new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownMagnetoStateKeys.MagnetoWindowV1.ChangeType<Newtonsoft.Json.Linq.JObject>())
                .WithTargetKey(WellKnownMagnetoStateKeys.MagnetoWindowV1)
                .WithConverterPrerequisite(new Prerequisite<MagnetoWindowTabContainerStateJObjectSerializer>()));

            // The dependency override gives this converter the state handler registered for the V2
            // tabbed content key.
            this.RegisterSingleton<DefaultMagnetoTabbedContainerViewModelStateToContainerConverter>()
                .WithDependencyOverride(
                    new StateHandlerPrerequisite<DefaultMagnetoTabbedContainerViewModelStateV2>(
                        WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV2));


            this.RegisterBuilder(
                new StateDataConverterBuilder()
                    .WithOriginalKey(WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV2)
                    .WithTargetKey(WellKnownStateKeys.CompositeContentLayoutContainerV1)
                    .WithConverterPrerequisite(new Prerequisite<DefaultMagnetoTabbedContainerViewModelStateToContainerConverter>()));

            this.RegisterBuilder(new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownStateKeys.CompositeContentLayoutContainerV1)
                .WithTargetKey(WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV2)
                .WithConverterPrerequisite(new Prerequisite<DefaultMagnetoTabbedContainerViewModelStateToContainerConverter>()));


            // Composite container V2 maps only one way, into tabbed content V2, while V1 has
            // routes in both directions above.
            this.RegisterBuilder(new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownStateKeys.CompositeContentLayoutContainerV2)
                .WithTargetKey(WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV2)
                .WithConverterPrerequisite(new Prerequisite<DefaultMagnetoTabbedContainerViewModelStateToContainerConverter>()));

            
            this.RegisterSingleton<DockableWindowContentLayoutReader>();

            // One-way route from tabbed content V2 to the remote dockable window content key,
            // handled by the layout reader.
            this.RegisterBuilder(new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV2)
                .WithTargetKey(WellKnownRemoteViewModelStateKeys.DockableWindowContentStateKeyV1)
                .WithConverterPrerequisite(new Prerequisite<DockableWindowContentLayoutReader>()));

            this.RegisterSingleton<DockableWindowStateVersionConverter>();

            // Upgrades V1 tabbed content to V2, from which the V2 routes above lead on to the
            // composite container and dockable window keys.
            this.RegisterBuilder(new StateDataConverterBuilder()
                .WithOriginalKey(WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV1)
                .WithTargetKey(WellKnownMagnetoStateKeys.DefaultTabbedMagnetoWindowContentStateV2)
                .WithConverterPrerequisite(new Prerequisite<DockableWindowStateVersionConverter>()));
        }
    }
}
