/*
 * Runs one call against a service through a channel operation provider: it creates a channel,
 * invokes the caller's delegate, then closes the channel and disposes the operation when the call
 * ends or fails. The synchronous Get and Do clean up in finally and using blocks. The
 * Task-returning variants clean up in a continuation of the delegate's task and return the
 * original task, so callers see its own result or fault. Overloads that take an
 * ILogContextProvider send the current correlation id and initiator as message headers through the
 * WcfCorrelationIdExtensions wrappers.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using GarlaTro.Contracts.Logging;

namespace GarlaTro.Core.Wcf.Infrastructure
{
    public static class ServiceChannelProviderEx
    {
        public static TResult Get<TChannel, TResult>(this IChannelOperationProvider<TChannel> operationProvider, Func<TChannel, TResult> getter,
            ILogContextProvider logContextProvider)
        {
            TResult result;
            using (var operation = operationProvider.CreateOperation())
            {
                var channel = operation.GetService();
                try
                {
                    // Channels from ChannelFactory implement IContextChannel, which the wrapper
                    // needs in order to open an OperationContextScope for the outgoing headers.
                    result = (channel as IContextChannel).WrapGetWithCorrelationID(() => getter(channel), logContextProvider);
                }
                finally
                {
                    // The channel is closed before the using block disposes the operation, so it
                    // does not outlive its factory.
                    CloseChannelSilently(channel);
                }
            }

            return result;
        }

        public static TResult Get<TChannel, TResult>(this IChannelOperationProvider<TChannel> operationProvider, Func<TChannel, TResult> getter)
        {
            TResult result;
            using (var operation = operationProvider.CreateOperation())
            {
                var channel = operation.GetService();
                try
                {
                    result = getter(channel);
                }
                finally
                {
                    CloseChannelSilently(channel);
                }
            }

            return result;
        }

        public static Task<TResult> Get<T, TResult>(this IChannelOperationProvider<T> operationProvider, Func<T, Task<TResult>> action)
        {
            // No using block here: the operation must stay alive until the returned task finishes,
            // so ownership moves to the continuation below.
            IChannelOperation<T> operation = operationProvider.CreateOperation();
            T channel;
            try
            {
                channel = operation.GetService();
                try
                {
                    var task = action(channel);
                    // ContinueWith without options runs on success, fault or cancellation, so
                    // cleanup happens for every outcome. TaskScheduler.Default keeps the cleanup
                    // off any custom ambient scheduler.
                    task.ContinueWith(_ =>
                                      {
                                          CloseChannelSilently(channel);
                                          operation.Dispose();
                                      },
                                      TaskScheduler.Default);
                    return task;
                }
                catch (Exception)
                {
                    // If the delegate throws before returning a task, no continuation exists. The
                    // channel is closed here, and the outer catch disposes the operation.
                    CloseChannelSilently(channel);
                    throw;
                }
            }
            catch (Exception)
            {
                // Reached when GetService fails or when the inner catch rethrows, so the operation
                // is disposed exactly once on any synchronous failure.
                operation.Dispose();
                throw;
            }
        }

        public static Task<TResult> Get<T, TResult>(this IChannelOperationProvider<T> operationProvider, Func<T, Task<TResult>> action, ILogContextProvider logContextProvider)
        {
            IChannelOperation<T> operation = operationProvider.CreateOperation();
            T channel;
            try
            {
                channel = operation.GetService();
                try
                {
                    // Only the start of the call runs inside the header scope; the task continues
                    // after the scope is gone.
                    var task = (channel as IContextChannel).WrapAsyncGetWithCorrelationID(() => action(channel), logContextProvider);
                    task.ContinueWith(_ =>
                                      {
                                          CloseChannelSilently(channel);
                                          operation.Dispose();
                                      },
                                      TaskScheduler.Default);
                    return task;
                }
                catch (Exception)
                {
                    CloseChannelSilently(channel);
                    throw;
                }
            }
            catch (Exception)
            {
                operation.Dispose();
                throw;
            }
        }

        public static void Do<T>(this IChannelOperationProvider<T> operationProvider, Action<T> action)
        {
            using (var operation = operationProvider.CreateOperation())
            {
                var channel = operation.GetService();
                try
                {
                    action(channel);
                }
                finally
                {
                    CloseChannelSilently(channel);
                }
            }
        }

        public static void Do<T>(this IChannelOperationProvider<T> operationProvider, Action<T> action, ILogContextProvider logContextProvider)
        {
            using (var operation = operationProvider.CreateOperation())
            {
                var channel = operation.GetService();
                try
                {
                    (channel as IContextChannel).WrapDoWithCorrelationID(() => action(channel), logContextProvider);
                }
                finally
                {
                    CloseChannelSilently(channel);
                }
            }
        }

        public static Task Do<T>(this IChannelOperationProvider<T> operationProvider, Func<T, Task> action)
        {
            IChannelOperation<T> operation = operationProvider.CreateOperation();
            T channel;
            try
            {
                channel = operation.GetService();
                try
                {
                    var task = action(channel);
                    task.ContinueWith(_ =>
                                      {
                                          CloseChannelSilently(channel);
                                          operation.Dispose();
                                      },
                                      TaskScheduler.Default);
                    return task;
                }
                catch (Exception)
                {
                    CloseChannelSilently(channel);
                    throw;
                }
            }
            catch (Exception)
            {
                operation.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Closes gracefully unless the channel is faulted, because Close on a faulted channel
        /// throws. Abort follows on every path, and the method never throws. Values that are not
        /// communication objects are left alone.
        /// </summary>
        private static void CloseChannelSilently<T>(T channel)
        {
            if (channel is ICommunicationObject communicationObject)
                try
                {
                    if (communicationObject.State != CommunicationState.Faulted) communicationObject.Close();
                    // Abort after a successful Close has no further effect on the already closed
                    // object.
                    communicationObject.Abort();
                }
                catch (Exception)
                {
                    // A failed Close still aborts the channel; errors are ignored.
                    try
                    {
                        communicationObject.Abort();
                    }
                    catch (Exception)
                    {
                        // ignore errors
                    }
                }
        }
    }
}
