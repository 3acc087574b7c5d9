using System;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Environment.Events
{
	/// <summary>
	/// Information about a request that has ended within the Autobahn controller.
	/// </summary>
	public sealed class RequestEndedEventArgs
	{
		/// <summary>
		/// The constructor checks no argument for null. Callers pass the instance ids read when the
		/// request ended, so the event stays meaningful after either instance has gone.
		/// </summary>
		public RequestEndedEventArgs(
			RequestType requestType, IApplicationInstanceReference source, string sourceAppInstanceId,
			IApplicationInstanceReference target, string targetAppInstanceId, IActionReference action,
			RequestExecutionResult result, TimeSpan elapsedTime)
		{
			RequestType = requestType;
			Source = source;
			SourceAppInstanceId = sourceAppInstanceId;
			Target = target;
			TargetAppInstanceId = targetAppInstanceId;
			Action = action;
			Result = result;
			// The elapsed time is stored as given and is not checked against zero or a negative
			// span.
			ElapsedTime = elapsedTime;
		}

		/// <summary>
		/// The type of operation that has ended.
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
		/// The application that responded to the <see cref="Action"/> invoked.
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

		/// <summary>
		/// The result of the execution.
		/// </summary>
		public RequestExecutionResult Result { get; }

		/// <summary>
		/// The amount of time the request was active.
		/// </summary>
		public TimeSpan ElapsedTime { get; }
	}
}
