/*
 * Lazily yields three registrations in order: the preferences client supplied by
 * MessagingManagerProvider, with a dependency override to the Synapse endpoint prerequisite;
 * PreferenceService as IPreferenceService; and a preference provider bound to the application
 * identifier. Because the method is an iterator, nothing is built until enumeration, and each
 * enumeration builds new metadata objects.
 */
using System.Collections.Generic;
using GarlaTro.Application.Contracts;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Preferences.Contracts;
using GarlaTro.Preferences.Toolbar.Synapse;

namespace GarlaTro.Preferences.Toolbar
{
	internal sealed class PreferencesMetadataProvider : IMetadataProvider
	{
		public IEnumerable<BaseMetadata> GetMetadata()
		{
			yield return PrerequisiteBuilders.WithPrerequisiteProvider<MessagingManagerProvider>()
			                                 .Handles<IPreferencesService1Client>(new Prerequisite<IPreferencesService1Client>())
			                                 .WithDependencyOverride(WellKnownApplicationPrerequisites.SynapseEndpoint)
			                                 .Build();
			// PreferenceService's constructor takes the client registered just above plus a
			// TaskScheduler.
			yield return PrerequisiteBuilders.WithPrerequisite<IPreferenceService, PreferenceService>()
			                                 .Build();
			yield return new PreferenceProviderBuilder()
				.WithApplicationIdentifier(WellKnownApplicationPrerequisites.ApplicationIdentifier)
				.Build();
		}
	}
}
