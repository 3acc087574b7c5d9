using System;
using System.CodeDom.Compiler;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using BrariVan;
using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar.Plexus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	internal class SynapseBridge1Proxy : ISynapseBridge1Proxy
	{
		public int InstanceId
		{
			get { return _applicationInstanceReference.Instance; }
		}

		public SynapseBridge1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
		{
			_synapseClient = client;
			_applicationInstanceReference = reference;

			_proxyLaunchApplication4 = _synapseClient.CreateActionProxy<ApplicationLaunchRequestMessage2, ApplicationLaunchResponseMessage2>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.LaunchApplication.4"));
		}

		public Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message)
		{
			return _proxyLaunchApplication4.Invoke(message, TimeSpan.FromMilliseconds(600000));
		}
		public Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, TimeSpan timeout)
		{
			return _proxyLaunchApplication4.Invoke(message, timeout);
		}
		public Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken)
		{
			return _proxyLaunchApplication4.Invoke(message, cancellationToken);
		}
		public Task<bool> CanInvokeLaunchApplication4()
		{
			return _proxyLaunchApplication4.CanInvoke();
		}

		private readonly ISynapseClient _synapseClient;
		private readonly ApplicationInstanceReference _applicationInstanceReference;
		private readonly IActionProxy<ApplicationLaunchRequestMessage2, ApplicationLaunchResponseMessage2> _proxyLaunchApplication4;
	}
}
