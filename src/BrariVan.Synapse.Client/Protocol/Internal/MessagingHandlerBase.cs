/*
 * Base for request handlers. Subclasses supply PerformCore, and Perform wraps it with logging,
 * fault reporting and a Completion task that ends with the request's outcome. On a local failure
 * that is not a RemoteProtocolException, a FaultMessage carrying the error text and stack trace is
 * written to the channel before an error is rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using JetBrains.Annotations;
using DB.ProtoBuf.Common;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    using ProtocolV1 = Messaging.ProtocolV1;

    internal abstract class MessagingHandlerBase<T> : IMessagingHandler<T>
    {
        /// <summary>
        /// Completed once from the outcome of PerformInternal; topics expose it as their
        /// Completion, which drives removal from the context.
        /// </summary>
        private readonly TaskCompletionSource _completion = new TaskCompletionSource();

        public virtual Task Completion
        {
            get { return _completion.Task; }
        }

        protected abstract ILog Logger { get; }

        protected abstract Task<T> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken);

        public async Task<T> Perform(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            // Ensure not running synchronously, so exceptions won't be thrown synchronously
            return await PerformInternal(channel, cancellationToken)
                .ContinueWith(
                    t =>
                    {
                        // TryComplete ignores later attempts, so only the first outcome sticks; t
                        // itself is returned and unwrapped, so the caller sees its result or
                        // exception.
                        _completion.TryCompleteFromCompletedTaskWithBackgroundContinuations(t);
                        return t;
                    },
                    CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default
                ).Unwrap(TaskScheduler.Default);
        }

        protected async Task<T> PerformInternal(
            [NotNull] IMessagingChannel channel, 
            CancellationToken cancellationToken)
        {
            var channelId = channel.Id;
            Exception exception;

            try 
            {
                Logger.InfoFormat("Request {0} starting", channelId);

                var response = await PerformCore(channel, cancellationToken);

                Logger.InfoFormat("Request {0} completed", channelId);

                return response;
            } 
            catch (RemoteProtocolException rex) 
            {
                // Target failed with an exception and we just rethrow it locally
                Logger.InfoFormat("Request {0} failed because of exception on remote side: {1}", channelId, rex.OriginalMessage.Reason);
                throw;
            }
            catch(Exception ex) 
            {
                // Here we preserve origin stack trace, because then the exception will be transfered to remote side
                exception = ex.PreserveStackTrace();
            }

            // CancellationToken.None lets the fault be sent even when the request was cancelled; a
            // send failure is only logged.
            try 
            {
                Logger.InfoFormat("Request {0} failed: sending fault message", channelId);

                var faultMessage = new ProtocolV1.FaultMessage {
                    Reason = exception.Message,
                    StackTrace = exception.StackTrace
                };

                await channel.WriteMessage(faultMessage, CancellationToken.None);
            }
            catch(Exception sendException) 
            {
                Logger.WarnFormat(
                    "Request {0}: exception while sending fault message",
                    sendException, 
                    channelId
                );
            }

            // Cancellation from this request's own token is rethrown unchanged. Every other error,
            // including cancellation from elsewhere, is wrapped in a ProtocolException naming the
            // channel id and handler type.
            if(exception is OperationCanceledException && cancellationToken.IsCancellationRequested) 
            {
                throw exception; // just rethrow it
            }

            throw new ProtocolException(
                string.Format(
                    "Exception happened during performing request {0} using {1}", 
                    channelId, 
                    GetType().Name
                ),
                exception);
        }
    }
}
