using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Application
{
	/// <summary>
	/// An immutable description of a single launch. Its members are not checked for null.
	/// </summary>
	public sealed class LaunchApplicationRequest
	{
		/// <summary>
		/// When no start mode is given, the request defaults to NewOrExistingInstance, which may
		/// return a running instance instead of starting a new one.
		/// </summary>
		public LaunchApplicationRequest(IApplicationReference applicationReference,
			IApplicationInstanceReference launchReferrerInstanceReference,
			ApplicationStartMode startMode = ApplicationStartMode.NewOrExistingInstance)
		{
			ApplicationReference = applicationReference;
			LaunchReferrerInstanceReference = launchReferrerInstanceReference;
			StartMode = startMode;
		}

		/// <summary>
		/// Defines the application to launch.
		/// </summary>
		public IApplicationReference ApplicationReference { get; }

		/// <summary>
		/// Instance that launches this application. 
		/// </summary>
		public IApplicationInstanceReference LaunchReferrerInstanceReference { get; }

		/// <summary>
		/// Whether to look up an existing instance of the application.
		/// </summary>
		public ApplicationStartMode StartMode { get; }

		public override string ToString() =>
			$"{nameof(ApplicationReference)}: {ApplicationReference}, {nameof(LaunchReferrerInstanceReference)}: {LaunchReferrerInstanceReference}, {nameof(StartMode)}: {StartMode}";
	}
}
