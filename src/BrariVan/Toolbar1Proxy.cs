using System;
using System.CodeDom.Compiler;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using BrariVan;
using BrariVan.Synapse.Client;

namespace BrariVan
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	internal class Toolbar1Proxy : IToolbar1Proxy
	{
		public int InstanceId
		{
			get { return _applicationInstanceReference.Instance; }
		}

		public Toolbar1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
		{
			_synapseClient = client;
			_applicationInstanceReference = reference;

			_proxyLaunchApplication1 = _synapseClient.CreateActionProxy<Toolbar.RunApplicationParamsMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.LaunchApplication.1"));
			_proxyLaunchApplication2 = _synapseClient.CreateActionProxy<Toolbar.ApplicationLaunchRequestMessage1, Toolbar.ApplicationLaunchResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.LaunchApplication.2"));
			_proxyLaunchApplication3 = _synapseClient.CreateActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.LaunchApplication.3"));
			_proxyLaunchApplication4 = _synapseClient.CreateActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage2>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.LaunchApplication.4"));
			_proxyGetApplicationState1 = _synapseClient.CreateActionProxy<Toolbar.RunApplicationParamsMessage1, Toolbar.GetApplicationStateResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.GetApplicationState.1"));
			_proxyIsApplicationRunning1 = _synapseClient.CreateActionProxy<Toolbar.IsApplicationRunningRequestMessage1, Toolbar.IsApplicationRunningResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.IsApplicationRunning.1"));
			_proxyGetAvailableApplications1 = _synapseClient.CreateActionProxy<VoidMessage1, Toolbar.GetAvailableApplicationsResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.GetAvailableApplications.1"));
			_proxyGetIntentsMetadata1 = _synapseClient.CreateActionProxy<VoidMessage1, Toolbar.GetIntentsMetadataResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.GetIntentsMetadata.1"));
			_proxyBookMisEvent1 = _synapseClient.CreateActionProxy<Toolbar.MisEventMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.BookMisEvent.1"));
			_proxyTrySendMultiMachineMessage2 = _synapseClient.CreateActionProxy<Synapse.MultiMachineMessageMessage1, BoolMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Synapse.TrySendMultiMachineMessage.2"));
			_proxySaveToPreferences1 = _synapseClient.CreateActionProxy<Toolbar.SavePreferencesRequestMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.SaveToPreferences.1"));
			_proxyLoadFromPreferences1 = _synapseClient.CreateActionProxy<Toolbar.LoadPreferencesRequestMessage1, Toolbar.LoadPreferencesResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.LoadFromPreferences.1"));
		}

		public Task<VoidMessage1> LaunchApplication1(BrariVan.Toolbar.RunApplicationParamsMessage1 message)
		{
			return _proxyLaunchApplication1.Invoke(message, TimeSpan.FromMilliseconds(300000));
		}
		public Task<VoidMessage1> LaunchApplication1(BrariVan.Toolbar.RunApplicationParamsMessage1 message, TimeSpan timeout)
		{
			return _proxyLaunchApplication1.Invoke(message, timeout);
		}
		public Task<VoidMessage1> LaunchApplication1(BrariVan.Toolbar.RunApplicationParamsMessage1 message, CancellationToken cancellationToken)
		{
			return _proxyLaunchApplication1.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeLaunchApplication1()
		{
			return _proxyLaunchApplication1.CanInvoke();
		}

		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication2(BrariVan.Toolbar.ApplicationLaunchRequestMessage1 message)
		{
			return _proxyLaunchApplication2.Invoke(message, TimeSpan.FromMilliseconds(600000));
		}
		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication2(BrariVan.Toolbar.ApplicationLaunchRequestMessage1 message, TimeSpan timeout)
		{
			return _proxyLaunchApplication2.Invoke(message, timeout);
		}
		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication2(BrariVan.Toolbar.ApplicationLaunchRequestMessage1 message, CancellationToken cancellationToken)
		{
			return _proxyLaunchApplication2.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeLaunchApplication2()
		{
			return _proxyLaunchApplication2.CanInvoke();
		}

		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication3(BrariVan.Toolbar.ApplicationLaunchRequestMessage2 message)
		{
			return _proxyLaunchApplication3.Invoke(message, TimeSpan.FromMilliseconds(600000));
		}
		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication3(BrariVan.Toolbar.ApplicationLaunchRequestMessage2 message, TimeSpan timeout)
		{
			return _proxyLaunchApplication3.Invoke(message, timeout);
		}
		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication3(BrariVan.Toolbar.ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken)
		{
			return _proxyLaunchApplication3.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeLaunchApplication3()
		{
			return _proxyLaunchApplication3.CanInvoke();
		}

		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage2> LaunchApplication4(BrariVan.Toolbar.ApplicationLaunchRequestMessage2 message)
		{
			return _proxyLaunchApplication4.Invoke(message, TimeSpan.FromMilliseconds(600000));
		}
		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage2> LaunchApplication4(BrariVan.Toolbar.ApplicationLaunchRequestMessage2 message, TimeSpan timeout)
		{
			return _proxyLaunchApplication4.Invoke(message, timeout);
		}
		public Task<BrariVan.Toolbar.ApplicationLaunchResponseMessage2> LaunchApplication4(BrariVan.Toolbar.ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken)
		{
			return _proxyLaunchApplication4.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeLaunchApplication4()
		{
			return _proxyLaunchApplication4.CanInvoke();
		}

		public Task<BrariVan.Toolbar.GetApplicationStateResponseMessage1> GetApplicationState1(BrariVan.Toolbar.RunApplicationParamsMessage1 message)
		{
			return _proxyGetApplicationState1.Invoke(message, TimeSpan.FromMilliseconds(60000));
		}
		public Task<BrariVan.Toolbar.GetApplicationStateResponseMessage1> GetApplicationState1(BrariVan.Toolbar.RunApplicationParamsMessage1 message, TimeSpan timeout)
		{
			return _proxyGetApplicationState1.Invoke(message, timeout);
		}
		public Task<BrariVan.Toolbar.GetApplicationStateResponseMessage1> GetApplicationState1(BrariVan.Toolbar.RunApplicationParamsMessage1 message, CancellationToken cancellationToken)
		{
			return _proxyGetApplicationState1.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeGetApplicationState1()
		{
			return _proxyGetApplicationState1.CanInvoke();
		}

		public Task<BrariVan.Toolbar.IsApplicationRunningResponseMessage1> IsApplicationRunning1(BrariVan.Toolbar.IsApplicationRunningRequestMessage1 message)
		{
			return _proxyIsApplicationRunning1.Invoke(message, TimeSpan.FromMilliseconds(60000));
		}
		public Task<BrariVan.Toolbar.IsApplicationRunningResponseMessage1> IsApplicationRunning1(BrariVan.Toolbar.IsApplicationRunningRequestMessage1 message, TimeSpan timeout)
		{
			return _proxyIsApplicationRunning1.Invoke(message, timeout);
		}
		public Task<BrariVan.Toolbar.IsApplicationRunningResponseMessage1> IsApplicationRunning1(BrariVan.Toolbar.IsApplicationRunningRequestMessage1 message, CancellationToken cancellationToken)
		{
			return _proxyIsApplicationRunning1.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeIsApplicationRunning1()
		{
			return _proxyIsApplicationRunning1.CanInvoke();
		}

		public Task<BrariVan.Toolbar.GetAvailableApplicationsResponseMessage1> GetAvailableApplications1()
		{
			return _proxyGetAvailableApplications1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
		}
		public Task<BrariVan.Toolbar.GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(TimeSpan timeout)
		{
			return _proxyGetAvailableApplications1.Invoke(VoidMessage1.Instance, timeout);
		}
		public Task<BrariVan.Toolbar.GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(CancellationToken cancellationToken)
		{
			return _proxyGetAvailableApplications1.Invoke(VoidMessage1.Instance, cancellationToken);
		}
		public Task<bool> CanInvokeGetAvailableApplications1()
		{
			return _proxyGetAvailableApplications1.CanInvoke();
		}

		public Task<BrariVan.Toolbar.GetIntentsMetadataResponseMessage1> GetIntentsMetadata1()
		{
			return _proxyGetIntentsMetadata1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000));
		}
		public Task<BrariVan.Toolbar.GetIntentsMetadataResponseMessage1> GetIntentsMetadata1(TimeSpan timeout)
		{
			return _proxyGetIntentsMetadata1.Invoke(VoidMessage1.Instance, timeout);
		}
		public Task<BrariVan.Toolbar.GetIntentsMetadataResponseMessage1> GetIntentsMetadata1(CancellationToken cancellationToken)
		{
			return _proxyGetIntentsMetadata1.Invoke(VoidMessage1.Instance, cancellationToken);
		}
		public Task<bool> CanInvokeGetIntentsMetadata1()
		{
			return _proxyGetIntentsMetadata1.CanInvoke();
		}

		public Task<VoidMessage1> BookMisEvent1(BrariVan.Toolbar.MisEventMessage1 message)
		{
			return _proxyBookMisEvent1.Invoke(message, TimeSpan.FromMilliseconds(60000));
		}
		public Task<VoidMessage1> BookMisEvent1(BrariVan.Toolbar.MisEventMessage1 message, TimeSpan timeout)
		{
			return _proxyBookMisEvent1.Invoke(message, timeout);
		}
		public Task<VoidMessage1> BookMisEvent1(BrariVan.Toolbar.MisEventMessage1 message, CancellationToken cancellationToken)
		{
			return _proxyBookMisEvent1.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeBookMisEvent1()
		{
			return _proxyBookMisEvent1.CanInvoke();
		}

		public Task<BoolMessage1> TrySendMultiMachineMessage2(BrariVan.Synapse.MultiMachineMessageMessage1 message)
		{
			return _proxyTrySendMultiMachineMessage2.Invoke(message, TimeSpan.FromMilliseconds(30000));
		}
		public Task<BoolMessage1> TrySendMultiMachineMessage2(BrariVan.Synapse.MultiMachineMessageMessage1 message, TimeSpan timeout)
		{
			return _proxyTrySendMultiMachineMessage2.Invoke(message, timeout);
		}
		public Task<BoolMessage1> TrySendMultiMachineMessage2(BrariVan.Synapse.MultiMachineMessageMessage1 message, CancellationToken cancellationToken)
		{
			return _proxyTrySendMultiMachineMessage2.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeTrySendMultiMachineMessage2()
		{
			return _proxyTrySendMultiMachineMessage2.CanInvoke();
		}

		public Task<VoidMessage1> SaveToPreferences1(BrariVan.Toolbar.SavePreferencesRequestMessage1 message)
		{
			return _proxySaveToPreferences1.Invoke(message, TimeSpan.FromMilliseconds(60000));
		}
		public Task<VoidMessage1> SaveToPreferences1(BrariVan.Toolbar.SavePreferencesRequestMessage1 message, TimeSpan timeout)
		{
			return _proxySaveToPreferences1.Invoke(message, timeout);
		}
		public Task<VoidMessage1> SaveToPreferences1(BrariVan.Toolbar.SavePreferencesRequestMessage1 message, CancellationToken cancellationToken)
		{
			return _proxySaveToPreferences1.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeSaveToPreferences1()
		{
			return _proxySaveToPreferences1.CanInvoke();
		}

		public Task<BrariVan.Toolbar.LoadPreferencesResponseMessage1> LoadFromPreferences1(BrariVan.Toolbar.LoadPreferencesRequestMessage1 message)
		{
			return _proxyLoadFromPreferences1.Invoke(message, TimeSpan.FromMilliseconds(30000));
		}
		public Task<BrariVan.Toolbar.LoadPreferencesResponseMessage1> LoadFromPreferences1(BrariVan.Toolbar.LoadPreferencesRequestMessage1 message, TimeSpan timeout)
		{
			return _proxyLoadFromPreferences1.Invoke(message, timeout);
		}
		public Task<BrariVan.Toolbar.LoadPreferencesResponseMessage1> LoadFromPreferences1(BrariVan.Toolbar.LoadPreferencesRequestMessage1 message, CancellationToken cancellationToken)
		{
			return _proxyLoadFromPreferences1.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeLoadFromPreferences1()
		{
			return _proxyLoadFromPreferences1.CanInvoke();
		}

		private readonly ISynapseClient _synapseClient;
		private readonly ApplicationInstanceReference _applicationInstanceReference;
		private readonly IActionProxy<Toolbar.RunApplicationParamsMessage1, VoidMessage1> _proxyLaunchApplication1;
		private readonly IActionProxy<Toolbar.ApplicationLaunchRequestMessage1, Toolbar.ApplicationLaunchResponseMessage1> _proxyLaunchApplication2;
		private readonly IActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage1> _proxyLaunchApplication3;
		private readonly IActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage2> _proxyLaunchApplication4;
		private readonly IActionProxy<Toolbar.RunApplicationParamsMessage1, Toolbar.GetApplicationStateResponseMessage1> _proxyGetApplicationState1;
		private readonly IActionProxy<Toolbar.IsApplicationRunningRequestMessage1, Toolbar.IsApplicationRunningResponseMessage1> _proxyIsApplicationRunning1;
		private readonly IActionProxy<VoidMessage1, Toolbar.GetAvailableApplicationsResponseMessage1> _proxyGetAvailableApplications1;
		private readonly IActionProxy<VoidMessage1, Toolbar.GetIntentsMetadataResponseMessage1> _proxyGetIntentsMetadata1;
		private readonly IActionProxy<Toolbar.MisEventMessage1, VoidMessage1> _proxyBookMisEvent1;
		private readonly IActionProxy<Synapse.MultiMachineMessageMessage1, BoolMessage1> _proxyTrySendMultiMachineMessage2;
		private readonly IActionProxy<Toolbar.SavePreferencesRequestMessage1, VoidMessage1> _proxySaveToPreferences1;
		private readonly IActionProxy<Toolbar.LoadPreferencesRequestMessage1, Toolbar.LoadPreferencesResponseMessage1> _proxyLoadFromPreferences1;
	}
}
