using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Environment.Events
{
	/// <summary>
	/// Information about a request that has started within the Autobahn controller.
	/// </summary>
	public sealed class RequestStartedEventArgs
	{
		/// <summary>
		/// The action comes before the target id here, unlike the RequestEndedEventArgs
		/// constructor. Both are reference-typed or string, so the compiler will not catch swapped
		/// arguments.
		/// </summary>
		public RequestStartedEventArgs(
			RequestType requestType, IApplicationInstanceReference source, string sourceAppInstanceId,
			IApplicationInstanceReference target, IActionReference action, string targetAppInstanceId)
		{
			RequestType = requestType;
			Source = source;
			SourceAppInstanceId = sourceAppInstanceId;
			Target = target;
			TargetAppInstanceId = targetAppInstanceId;
			// No result or elapsed time exists yet, because the request has only started.
			Action = action;
		}

		/// <summary>
		/// The type of operation that has started.
		/// </summary>
		/// <remarks>Includes action invokation and streaming requests.</remarks>
		public RequestType RequestType { get; }

		/// <summary>
		/// The originator of the request.
		/// </summary>
		/// <seealso cref="SourceAppInstanceId"/>
		public IApplicationInstanceReference Source { get; }

		/// <summary>
		/// The <see cref="Source"/>'s <see cref="IApplicationInstanceReference.ApplicationInstanceId"/>
		/// at the time where the event occured.
		/// </summary>
		/// <remarks>
		/// This instance's lifetime might have expired, but this property will remain stable.
		/// </remarks>
		public string SourceAppInstanceId { get; }

		/// <summary>
		/// The application that will respond to the <see cref="Action"/> invoked.
		/// </summary>
		/// <seealso cref="TargetAppInstanceId"/>
		public IApplicationInstanceReference Target { get; }

		/// <summary>
		/// The <see cref="Target"/>'s <see cref="IApplicationInstanceReference.ApplicationInstanceId"/>
		/// at the time where the event occured.
		/// </summary>
		/// <remarks>
		/// This instance's lifetime might have expired, but this property will remain stable.
		/// </remarks>
		public string TargetAppInstanceId { get; }

		/// <summary>
		/// The invoked action.
		/// </summary>
		public IActionReference Action { get; }
	}
}
