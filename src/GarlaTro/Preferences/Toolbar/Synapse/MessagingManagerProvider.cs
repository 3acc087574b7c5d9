/*
 * Starts one connection to the preferences service when constructed and hands that same pending
 * connect task to every caller.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Synapse.Client;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Preferences.Toolbar.Synapse
{
	/// <summary>
	/// A provider of <see cref="IPreferencesService1Client" /> via a Synapse connection.
	/// </summary>
	internal sealed class MessagingManagerProvider : IPrerequisiteProvider<IPreferencesService1Client>
	{
		private readonly Task<IPreferencesService1Client> _valueTask;

		public MessagingManagerProvider(string synapseEndpoint)
		{
			Guard.ArgumentIsNotEmpty(synapseEndpoint, nameof(synapseEndpoint));

			// The factory receives the endpoint and a 30-second timeout.
			var factory = new ConnectionFactory(synapseEndpoint, TimeSpan.FromSeconds(30.0));
			// The task is stored, not awaited, so the constructor returns without waiting for the
			// connection.
			_valueTask = factory.Connect(new PreferencesService1ClientConfig());
		}

		public Task<IPreferencesService1Client> GetValueAsync(IPrerequisite prerequisite)
		{
			// The prerequisite argument is ignored; each call returns the same cached task, so one
			// provider instance connects only once.
			return _valueTask;
		}
	}
}
