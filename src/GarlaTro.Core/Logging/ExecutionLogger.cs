/*
 * Records the lifecycle of prerequisite evaluations (provider proxies, providers, callback
 * contexts, permission expressions and values) as timestamped logging entries and writes them in
 * batches. Every Start and Complete method builds an entry and passes it to ProcessLoggingEntry,
 * which appends it to the current Batch. A full batch is swapped for a fresh one by
 * compare-and-exchange and queued for writing. Writes are chained one after another on the
 * supplied scheduler, so batches reach the writer in the order they were queued. Each entry also
 * registers CompleteBatch with the periodic executor so that a partly filled batch can be flushed.
 * Dispose takes the current batch and leaves null in its place so that no new batches start, waits
 * for that batch's write, then disposes the executor and the writer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Logging.Entries;

namespace GarlaTro.Core.Logging
{

    internal sealed class ExecutionLogger : IExecutionLogger
    {

        public ExecutionLogger(ILoggingEntryWriter writer, ITimeStampProvider timeStampProvider, IPeriodicActionExecutor periodicActionExecutor,
            IExceptionFormatter exceptionFormatter,
            TaskScheduler scheduler, int batchSize)
        {
            Guard.ArgumentIsNotNull(writer, nameof(writer));
            Guard.ArgumentIsNotNull(timeStampProvider, nameof(timeStampProvider));
            // The batch size must be positive because it fixes the capacity of every buffer.
            Guard.ArgumentSatisfies(batchSize > 0, nameof(batchSize));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            Guard.ArgumentIsNotNull(exceptionFormatter, nameof(exceptionFormatter));
            Guard.ArgumentIsNotNull(periodicActionExecutor, nameof(periodicActionExecutor));

            _writer = writer;
            _timeStampProvider = timeStampProvider;
            _periodicActionExecutor = periodicActionExecutor;
            _exceptionFormatter = exceptionFormatter;
            _scheduler = scheduler;
            _batchSize = batchSize;
            _batch = new Batch(batchSize);
            // The write chain starts from a completed task, so the first queued write can run at
            // once.
            _writeBatchTask = ThreadingExtensions.TrueTask;
        }

        public TaskScheduler Scheduler
        {
            get { return _scheduler; }
        }

        public void Dispose()
        {
            // Leaving null here makes later StartNewBatch calls return null, so entries logged
            // after Dispose are dropped by ProcessLoggingEntry.
            var batch = Interlocked.Exchange(ref _batch, null);

            if (batch != null)
            {
                // Because writes are chained, waiting on this task also waits for every batch
                // queued before it.
                WriteBatchAsync(batch).Wait();
            }

            _periodicActionExecutor.Dispose();
            _writer.Dispose();
        }

        public void StartProviderProxyProcessing(int providerProxyId, BasePrerequisite prerequisite)
        {
            ProcessLoggingEntry(new StartProviderProxyLoggingEntry(providerProxyId, GetTimeStamp(), prerequisite.ToString()));
        }

        public void CompleteProviderProxyProcessing(int providerProxyId)
        {
            ProcessLoggingEntry(new CompleteProviderProxyLoggingEntry(providerProxyId, GetTimeStamp()));
        }

        public void StartProviderProcessing(int providerId, PrerequisiteProviderMetadata metadata)
        {
            var timeStamp = GetTimeStamp();

            // The visitor walks the metadata context and collects the applications, modules and
            // metadata providers it came from.
            var sourceVisitor = new MetadataSourceContextReader();

            metadata.Context.Accept(sourceVisitor);

            // Select is deferred, so these strings are produced only when the sequence is
            // enumerated, not at this point.
            var prerequisites = metadata.Prerequisites.Select(prerequisite => prerequisite.ToString());

            var source = new MetadataSourceDescription(
                sourceVisitor.Applications, sourceVisitor.Modules, sourceVisitor.MetadataProviders);

            ProcessLoggingEntry(new StartProviderLoggingEntry(providerId, timeStamp, metadata.PrerequisiteProviderName,
                prerequisites, source));
        }

        public void CompleteProviderProcessing(int providerId, Exception error)
        {
            ProcessLoggingEntry(new ErrorProviderLoggingEntry(providerId, GetTimeStamp(), _exceptionFormatter.Format(error)));
        }

        public void CompleteProviderProcessing(int providerId, object provider)
        {
            // A null provider is recorded as a null string instead of calling ToString on it.
            ProcessLoggingEntry(new CompleteProviderLoggingEntry(providerId, GetTimeStamp(), provider != null ? provider.ToString() : null));
        }

        public void BindProviderToProxy(int providerProxyId, int providerId)
        {
            ProcessLoggingEntry(new ProviderToProxyLoggingEntry(providerId, providerProxyId, GetTimeStamp()));
        }

        public void StartCallbackContextProcessing(int callbackContextEvaluationId, int scopeId, PrerequisiteMetadata metadata)
        {
            var timeStamp = GetTimeStamp();

            // An expression that is the always-true prerequisite is logged as an empty string
            // rather than as its text.
            var expression = metadata.Expression != TruePrerequisite.Value ? metadata.Expression.ToString() : string.Empty;

            var payloads = metadata.Prerequisites.Select(prerequisite => prerequisite.ToString());

            ProcessLoggingEntry(new StartCallbackContextLoggingEntry(callbackContextEvaluationId, timeStamp, scopeId, expression, payloads));
        }

        public void CompleteCallbackContextProcessing(int callbackContextEvaluationId, IPrerequisiteCallbackContext context)
        {
            // Only the three outcome flags of the context are recorded.
            ProcessLoggingEntry(new CompleteCallbackContextLoggingEntry(callbackContextEvaluationId, GetTimeStamp(), context.IsSucceeded, context.IsPermitted, context.IsFaulted));
        }

        public void StartPermissionExpressionProcessing(int permissionEvaluationId, int scopeId, BasePrerequisiteExpression permissionExpression)
        {
            var timeStamp = GetTimeStamp();

            var expression = permissionExpression != TruePrerequisite.Value ? permissionExpression.ToString() : string.Empty;

            ProcessLoggingEntry(new StartPermissionExpressionLoggingEntry(permissionEvaluationId, timeStamp, scopeId, expression));
        }

        public void CompletePermissionExpressionProcessing(int permissionEvaluationId, bool result)
        {
            ProcessLoggingEntry(new CompletePermissionExpressionLoggingEntry(permissionEvaluationId, GetTimeStamp(), result));
        }

        public void StartObservablePermissionExpressionProcessing(int permissionEvaluationId, int scopeId, BasePrerequisiteExpression permissionExpression)
        {
            var timeStamp = GetTimeStamp();

            var expression = permissionExpression != TruePrerequisite.Value ? permissionExpression.ToString() : string.Empty;

            ProcessLoggingEntry(new StartObservablePermissionExpressionLoggingEntry(permissionEvaluationId, timeStamp, scopeId, expression));
        }

        public void CompleteObservablePermissionExpressionProcessing(int permissionEvaluationId, IObservable<bool> observablePermission)
        {
            // The observable is neither stored nor subscribed to; only the time of completion is
            // logged.
            ProcessLoggingEntry(new CompleteObservablePermissionExpressionLoggingEntry(permissionEvaluationId, GetTimeStamp()));
        }

        public void StartPermissionProcessing(int permissionEvaluationId, int providerProxyId, int scopeId, BasePrerequisite prerequisite)
        {
            var timeStamp = GetTimeStamp();

            // Here the always-true check uses Equals, and a match is logged as an empty string.
            var expression = !TruePrerequisite.Value.Equals(prerequisite) ? prerequisite.ToString() : string.Empty;

            ProcessLoggingEntry(new StartPermissionLoggingEntry(permissionEvaluationId, timeStamp, providerProxyId, scopeId, expression));
        }

        public void CompletePermissionProcessing(int permissionEvaluationId, bool result)
        {
            ProcessLoggingEntry(new CompletePermissionLoggingEntry(permissionEvaluationId, GetTimeStamp(), result));
        }

        public void StartObservablePermissionProcessing(int permissionEvaluationId, int providerProxyId, int scopeId, BasePrerequisite prerequisite)
        {
            var timeStamp = GetTimeStamp();

            var expression = !TruePrerequisite.Value.Equals(prerequisite) ? prerequisite.ToString() : string.Empty;

            ProcessLoggingEntry(new StartObservablePermissionLoggingEntry(permissionEvaluationId, timeStamp, providerProxyId, scopeId, expression));
        }

        public void CompleteObservablePermissionProcessing(int permissionEvaluationId, IObservable<bool> isPermittedObservable)
        {
            ProcessLoggingEntry(new CompleteObservablePermissionLoggingEntry(permissionEvaluationId, GetTimeStamp()));
        }

        public void StartValueProcessing(int valueEvaluationId, int providerProxyId, int scopeId, BasePrerequisite prerequisite)
        {
            ProcessLoggingEntry(new StartValueLoggingEntry(valueEvaluationId, GetTimeStamp(), providerProxyId, scopeId, prerequisite.ToString()));
        }

        public void CompleteValueProcessing(int valueEvaluationId, string value)
        {
            ProcessLoggingEntry(new CompleteValueLoggingEntry(valueEvaluationId, GetTimeStamp(), value));
        }

        public void CompleteValueProcessing(int valueEvaluationId, Exception error)
        {
            ProcessLoggingEntry(new ErrorValueLoggingEntry(valueEvaluationId, GetTimeStamp(), _exceptionFormatter.Format(error)));
        }

        private TimeSpan GetTimeStamp()
        {
            return _timeStampProvider.GetTimeStamp();
        }

        private void ProcessLoggingEntry(BaseLoggingEntry entry)
        {
            var isCompleted = false;
            var batch = _batch;

            // The loop retries until the entry lands in some batch or the field is null after
            // Dispose. StartNewBatch replaces whatever batch is current at that moment, which is
            // not necessarily the one that refused the entry, and returns the replacement for the
            // next attempt.
            while (batch != null)
            {
                if (batch.TryAddEntry(entry, out isCompleted))
                {
                    break;
                }

                batch = StartNewBatch();
            }

            // When this entry took the last slot, the full batch is swapped out and queued at once
            // instead of waiting for the periodic flush.
            if (isCompleted)
            {
                StartNewBatch();
            }

            // Registering after each entry lets the periodic executor later swap out and write a
            // batch that never filled up.
            _periodicActionExecutor.Register(CompleteBatch);
        }

        private void CompleteBatch()
        {
            StartNewBatch();
        }

        /// <summary>
        /// Installs an empty batch in place of the current one by compare-and-exchange and queues
        /// the replaced batch for writing. It returns the new batch, or null once Dispose has set
        /// the field to null.
        /// </summary>
        private Batch StartNewBatch()
        {
            var existingBatch = _batch;

            // A null batch means Dispose has run, so no new batch is started.
            if (existingBatch == null)
            {
                return null;
            }

            var batch = new Batch(_batchSize);

            var actualBatch = Interlocked.CompareExchange(ref _batch, batch, existingBatch);

            // If another thread swapped first, the exchange is retried against the batch that
            // thread installed, so the batch actually replaced is the one that gets written.
            while (existingBatch != actualBatch)
            {
                existingBatch = actualBatch;

                if (existingBatch == null)
                {
                    return null;
                }

                actualBatch = Interlocked.CompareExchange(ref _batch, batch, existingBatch);
            }

            // The write is queued, not awaited; the caller continues with the new batch.
            WriteBatchAsync(actualBatch);

            return batch;
        }

        private Task WriteBatchAsync(Batch batch)
        {
            // The lock makes reading and replacing the chain tail one step, so concurrent callers
            // each append after the previous write instead of both continuing from the same task.
            // With default continuation options a write runs whether the write before it succeeded
            // or failed.
            lock (_sync)
            {
                _writeBatchTask = _writeBatchTask.ContinueWith(_ => batch.Write(_writer), _scheduler);

                return _writeBatchTask;
            }
        }

        /// <summary>
        /// A fixed-size buffer that concurrent callers fill by claiming slot numbers with an atomic
        /// counter.
        /// </summary>
        private sealed class Batch
        {
            private readonly int _batchSize;
            private readonly BaseLoggingEntry[] _buffer;
            private int _index;

            public Batch(int batchSize)
            {
                _batchSize = batchSize;
                _buffer = new BaseLoggingEntry[batchSize];
            }

            public bool TryAddEntry(BaseLoggingEntry entry, out bool batchCompleted)
            {
                // Each caller gets a distinct slot. With batch size 3, callers get 0, 1 and 2, and
                // the one that gets 2 reports the batch as completed; a fourth caller gets 3 and
                // is refused.
                var index = Interlocked.Increment(ref _index) - 1;

                if (index < _batchSize)
                {
                    _buffer[index] = entry;
                    batchCompleted = index == (_batchSize - 1);

                    return true;
                }

                batchCompleted = true;

                return false;
            }

            public void Write(ILoggingEntryWriter writer)
            {
                // Setting the counter to the batch size closes the batch, so later TryAddEntry
                // calls get an index at or past the end and are refused. The previous value tells
                // how many slots were claimed: with size 3 and a counter of 2, the first two
                // entries are written.
                var index = Interlocked.Exchange(ref _index, _batchSize);

                if (index < _batchSize)
                {
                    writer.Write(_buffer.Take(index));
                }
                else
                {
                    // The counter can pass the size after refused attempts; in that case, and when
                    // the batch is exactly full, the whole buffer is written.
                    writer.Write(_buffer);
                }
            }
        }

        private readonly ILoggingEntryWriter _writer;
        private readonly ITimeStampProvider _timeStampProvider;
        private readonly IPeriodicActionExecutor _periodicActionExecutor;
        private readonly IExceptionFormatter _exceptionFormatter;
        private readonly TaskScheduler _scheduler;
        private readonly int _batchSize;
        private readonly object _sync = new object();

        private Batch _batch;
        private Task _writeBatchTask;
    }

}
