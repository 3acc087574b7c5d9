/*
 * Registers the Synapse connection, service consumers, action hosts, the map provider, the server
 * launcher and the Magneto connector in an Autofac container. Every registration is
 * SingleInstance, so each resolve returns one shared object for the container's lifetime.
 */
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Consume;
using BrariVan.Toolbar.Synapse.Server;
using GarlaTro.Magneto;

namespace BrariVan.Toolbar.Synapse
{
    public class SynapseAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The two As calls on one registration make ISynapseConnectionInitializer and
            // ISynapseConnection resolve to the same instance. This lets whoever initializes the
            // connection affect the object other consumers use.
            builder.RegisterType<SynapseConnection>()
                .As<ISynapseConnectionInitializer>()
                .As<ISynapseConnection>()
                .SingleInstance()
                ;
            
            // AsImplementedInterfaces exposes the type under every interface it implements, so no
            // list needs updating when interfaces are added.
            builder.RegisterType<UserInactivityServiceActionHost>()
                .AsImplementedInterfaces()
                .SingleInstance();

            builder.RegisterType<PrepareToShutdownServiceConsumer>().As<IPrepareToShutdownServiceConsumer>().SingleInstance();
            builder.RegisterType<PrepareToShutdownServiceConsumer>().As<IPrepareToShutdownServiceConsumer>().SingleInstance();

            builder.RegisterType<MultiMachineServiceConsumer>().As<IMultiMachineServiceConsumer>().SingleInstance();
            builder.RegisterType<SynapseApplicationMapProvider>().As<ISynapseApplicationMapProvider>().SingleInstance();
            builder.RegisterType<FlushEventsServiceConsumer>().As<IFlushEventsServiceConsumer>().SingleInstance();
            builder.RegisterType<SynapseServerLauncher>().As<ISynapseServerLauncher>().SingleInstance();

            // The action host is exposed only through this one interface, unlike the connector
            // below, which gets all of its interfaces.
            builder.RegisterType<MagnetoControlForAmbassador1ActionHost>()
                .As<IMissionControlForAmbassador1ActionHost>().SingleInstance();
            builder.RegisterType<MagnetoAmbassadorConnector>()
                .AsImplementedInterfaces()
                .SingleInstance();
            
            // This runs after the registrations above. By default Autofac resolves a service to
            // its last registration, so any service the base also registers would resolve to the
            // base's registration.
            base.Load(builder);
        }
    }
}
