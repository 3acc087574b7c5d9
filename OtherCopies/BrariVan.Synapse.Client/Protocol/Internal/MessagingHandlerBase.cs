/*
 * Runs one request over a channel through the subclass's PerformCore, logging when it starts and
 * how it ends. A local failure is reported to the peer as a fault message before it is rethrown,
 * and Perform mirrors the final outcome into Completion.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
	internal abstract class MessagingHandlerBase<T> : IMessagingHandler<T>
	{
		private readonly TaskCompletionSource _completion = new TaskCompletionSource();

		protected abstract ILog Logger { get; }

		public virtual Task Completion
		{
			get { return _completion.Task; }
		}

		public async Task<T> Perform (IMessagingChannel channel, CancellationToken cancellationToken)
		{
			// The continuation returns the finished task, so the outer await yields it and the
			// inner one rethrows its result or error; CancellationToken.None keeps the
			// continuation from being skipped.
			return await await PerformInternal(channel, cancellationToken)
							.ContinueWith(
								t => { 
									_completion.TryCompleteFromCompletedTaskWithBackgroundContinuations(t);
									return t;
								},
								CancellationToken.None, 
								TaskContinuationOptions.ExecuteSynchronously,
								TaskScheduler.Default
							);
		}

		protected async Task<T> PerformInternal (IMessagingChannel channel, CancellationToken cancellationToken)
		{
			var id = channel.Id;
			Exception ex;
			try
			{
				Logger.InfoFormat("Request {0} starting", id);

				var result = await PerformCore(channel, cancellationToken);

				Logger.InfoFormat("Request {0} completed", id);

				return result;
			}
			catch (RemoteProtocolException remoteEx) {
				// The peer already failed, so no fault is sent back.
				Logger.InfoFormat("Request {0} failed because of exception on remote side: {1}", id, remoteEx.OriginalMessage.Reason);
				throw;
			}
			catch (Exception caught) {
				ex = caught.PreserveStackTrace();
			}

			try
			{
				Logger.InfoFormat("Request {0} failed: sending fault message", id);

				var faultMessage = new FaultMessage {
					Reason = ex.Message,
					StackTrace = ex.StackTrace
				};

				// CancellationToken.None lets the fault go out even after cancellation.
				await channel.WriteMessage(faultMessage, CancellationToken.None);
			}
			catch (Exception sendException)
			{
				Logger.WarnFormat("Request {0}: exception while sending fault message", sendException, id);
			}

			// Only a caller-requested cancellation surfaces unwrapped; other failures become
			// ProtocolException.
			if (ex is OperationCanceledException && cancellationToken.IsCancellationRequested)
			{
				throw ex;
			}

			throw new ProtocolException(String.Format("Exception happened during performing request {0} using {1}", id, GetType().Name), ex);
		}

		protected abstract Task<T> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken);
	}
}
