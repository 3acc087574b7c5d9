/*
 * Autofac module registering the host's services. Types listed with several As clauses and
 * SingleInstance resolve to one shared object through each interface. That shared object is how
 * state passes between services, such as the status flag the runner sets and Opus reads.
 */
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Synapse.Host.Analytics;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using BrariVan.Toolbar.Synapse.Host.MultiMachine;
using BrariVan.Toolbar.Synapse.Host.Opus;
using BrariVan.Synapse;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;

namespace BrariVan.Toolbar.Synapse.Host
{
	public class SynapseHostRegistration : ToolbarAutofacModule
	{
		protected override void Load( ContainerBuilder builder )
		{
			// Registered per dependency, so each resolve builds a new environment;
			// SynapseServerRunner calls its factory only once.
			builder.RegisterType<SynapseEnvironment>().As<IEnvironment>();
			builder.RegisterType<SynapseServerRunner>().As<ISynapseServerRunner>();
			builder.RegisterType<HostSynapseClient>().As<IHostSynapseClient>().SingleInstance();            

			builder.RegisterType<ApplicationControl>().As<IApplicationControl>();
			// A single aggregator, so flushes from SynapseHostApp cover the events recorded by
			// SynapseEventListener.
			builder.RegisterType<MisEventAggregatorManager>().As<IMisEventAggregator>().SingleInstance();
			

			// One object serves both roles: bytes passed to
			// IMultiMachineRequestProcessor.ProcessRequest come out of
			// IMultiMachineTransport.IncomingMessages.
			builder.RegisterType<MultiMachineInvocationHandler>().As<IMultiMachineTransport>().As<IMultiMachineRequestProcessor>().SingleInstance();
			builder.RegisterType<CommandLineIdentityProvider>().As<IIdentityProvider>().SingleInstance();
			
			builder.RegisterType<SynapseEventListener>().As<IEventListener>().As<ISynapseEvents>().SingleInstance();
			builder.RegisterType<NoOpObjectsRegistrations>().As<IActiveObjectsInformation>().As<IObjectRegistrations>().SingleInstance();
			builder.RegisterType<SynapseServerStatusAccessor>().As<ISynapseStatusSetter>().As<ISynapseServerStatus>().SingleInstance();
			builder.RegisterType<ActionHost>().As<IHost1ActionHost>().SingleInstance();
			builder.RegisterType<InteropConfigurationProvider>().As<IInteropConfigurationProvider>().SingleInstance();
			builder.RegisterType<SynapseServerStatusAccessor>().As<ISynapseStatusSetter>().As<ISynapseServerStatus>().SingleInstance();

			base.Load(builder);
		}
	}
}
