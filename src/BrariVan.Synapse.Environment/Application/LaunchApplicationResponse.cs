using System;

namespace BrariVan.Synapse.Environment.Application
{
	/// <summary>
	/// An immutable reply to a launch. The flag tells callers whether the id belongs to a freshly
	/// started instance.
	/// </summary>
	public sealed class LaunchApplicationResponse
	{
		/// <summary>
		/// The id comes first in the parameter list but is assigned second. The order of the
		/// assignments has no effect.
		/// </summary>
		public LaunchApplicationResponse(string applicationInstanceId, bool isNewApplicationInstanceStarted)
		{
			IsNewApplicationInstanceStarted = isNewApplicationInstanceStarted;
			ApplicationInstanceId = applicationInstanceId;
		}

		/// <summary>
		/// The launched application's instance identifier, either
		/// retrieved or created by the successful launch operation.
		/// </summary>
		public string ApplicationInstanceId { get; }

		/// <summary>
		/// Whether the launch request resulted in starting a new application instance
		/// that wasn't previously running.
		/// </summary>
		public bool IsNewApplicationInstanceStarted { get; }

		public override string ToString() => $"{nameof(ApplicationInstanceId)}: {ApplicationInstanceId}, {nameof(IsNewApplicationInstanceStarted)}: {IsNewApplicationInstanceStarted}";
	}
}
