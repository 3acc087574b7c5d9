/*
 * Records named timing steps in a process-wide dictionary keyed by lowercased name, where each key
 * holds a stack of Step objects. Callers push steps with StartStep and end them by disposing them
 * or by calling StopStep. Render stops every step and sets a flag that turns later StartStep and
 * StopStep calls into no-ops. It then folds each name's steps into one aggregate spanning the
 * earliest start to the latest finish, logs each aggregate and returns them ordered by start time.
 * InstrumentateAction and GetDispatchingMethod go through helpers marked
 * Conditional("INSTRUMENT"), so without that symbol the calls vanish and the plain fallbacks are
 * used.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Text;
using System.Threading;
using BrariVan.Common.Properties;
using BrariVan.Common.ThreadDispatchers;
using Common.Logging;

namespace BrariVan.Common.Instrumentation
{
    public static class InstrumentationContext
    {
        /// <summary>
        /// After Render has run this returns Disposable.Empty. Before that, the returned Step stops
        /// its stopwatch on disposal but stays in the dictionary, so Render still aggregates it.
        /// </summary>
        public static IDisposable StartStep(string name, string description = null)
        {
            if (stopped)
            {
                return Disposable.Empty;
            }

            return StartStep(new Step(StepName(name), description));
        }

        /// <summary>
        /// Stops every step ever started under this name, matched case-insensitively through
        /// lowercasing. A name never started is ignored.
        /// </summary>
        public static void StopStep(string name)
        {
            if (stopped)
            {
                return;
            }

            ConcurrentStack<Step> steps;
            var stepName = StepName(name);

            if (UniqueSteps.TryGetValue(stepName, out steps))
            {
                foreach (var step in steps)
                {
                    step.Stop();
                }
            }
        }

        /// <summary>
        /// The wrapper comes back through a callback, so when the conditional helper is compiled
        /// out result stays null and the original action is returned unchanged.
        /// </summary>
        public static Action InstrumentateAction(Action action, string description, string dispatchedFrom)
        {
            Action result = null;

            InstrumentedAction(action, description, dispatchedFrom, x => result = x);

            return result ?? action;
        }

        /// <summary>
        /// excludeTypes adds declaring types to skip on top of the built-in list. Without
        /// INSTRUMENT, or when no frame matches, the result is "thread N" with the current managed
        /// thread id.
        /// </summary>
        public static string GetDispatchingMethod(params Type[] excludeTypes)
        {
            string result = null;

            GetInstrumentedDispatchingMethod(x => result = x, excludeTypes);

            if (result == null)
            {
                result = $"thread {Thread.CurrentThread.ManagedThreadId}";
            }

            return result;
        }

        /// <summary>
        /// Calling this is terminal: StopAll sets the stopped flag, so no steps are recorded after
        /// it.
        /// </summary>
        internal static Step[] Render()
        {
            StopAll();

            var steps = GetSteps()
                .ToArray();

            steps.Foreach(x => Logger.Value.InfoFormat(Messages.OperationLogMessage, x.StartTime, x.ElapsedMilliseconds, x.Name, x.ThreadId));

            return steps;
        }

        [Conditional("INSTRUMENT")]
        static void GetInstrumentedDispatchingMethod(Action<string> resultAction, params Type[] excludeTypes)
        {
            var stackFrames = new StackTrace().GetFrames();

            if (stackFrames != null && stackFrames.Length > 1)
            {
                // Frame 0 is this method itself. The loop does not break, so the last matching
                // frame, the outermost caller in BrariVan, wins.
                foreach (var frame in stackFrames.Skip(1))
                {
                    var method = frame.GetMethod();
                    var type = method.DeclaringType;

                    bool typeFiltered = false;

                    FilterType(type, excludeTypes, f => typeFiltered = f);

                    if (typeFiltered)
                    {
                        continue;
                    }

                    // This holds the full type name, so the "BrariVan" prefix test covers
                    // namespace and type. The result reads "thread N Namespace.Type.Method".
                    var typeNamespace = type.FullName;

                    if (typeNamespace.StartsWith("BrariVan", StringComparison.OrdinalIgnoreCase))
                    {
                        resultAction($"thread {Thread.CurrentThread.ManagedThreadId} {typeNamespace}.{method.Name}");
                    }
                }
            }
        }

        [Conditional("INSTRUMENT")]
        static void FilterType(Type checkedType, IEnumerable<Type> excludeTypes, Action<bool> result)
        {
            // A frame whose declaring type appears here is skipped, so the reported caller lies
            // beyond the dispatch and instrumentation plumbing.
            var cuttedTypes = new[]
            {
                typeof(ReactiveSchedulerDispatcherAdapter),
                typeof(InstrumentationContext),
                typeof(BackgroundThreadDispatcher),
                typeof(ContinuousTaskDispatcher),
                typeof(ObservableExtensions.FastObserveOnObserver<>)
            };

            result(cuttedTypes.Contains(checkedType) || (excludeTypes != null && excludeTypes.Contains(checkedType)));
        }

        [Conditional("INSTRUMENT")]
        static void InstrumentedAction(Action action, string description, string dispatchedFrom, Action<Action> resultAction)
        {
            // Interlocked.Increment gives every wrapped action a distinct id from one process-wide
            // counter, even when wrapping happens on several threads at once.
            var actionNumber = Interlocked.Increment(ref actionCounter);

            resultAction(() =>
            {
                // The id makes every execution its own step key. For example, description "Load",
                // id 7 and dispatchedFrom "thread 3 X.Y" give "Load [background action Id 7
                // dispatched from thread 3 X.Y]", which is lowercased when stored.
                using (StartStep($"{description} [background action Id {actionNumber}{(string.IsNullOrEmpty(dispatchedFrom) ? string.Empty : $" dispatched from {dispatchedFrom}")}]"))
                {
                    action();
                }
            });
        }

        static IDisposable StartStep(Step newStep)
        {
            ConcurrentStack<Step> steps;

            var stepName = StepName(newStep.Name);

            // GetOrAdd may run the factory twice under contention, but only one stack is kept, so
            // every push for a name lands in the same stack.
            steps = UniqueSteps.GetOrAdd(stepName, x => new ConcurrentStack<Step>());

            steps.Push(newStep);

            return newStep;
        }

        static string StepName(string stepName)
        {
            // A null name throws here, so StartStep and StopStep need a non-null name.
            return stepName.ToLower();
        }

        static IEnumerable<Step> GetSteps()
        {
            var sortedSteps = new List<Step>();

            foreach (var uniqueStep in UniqueSteps)
            {
                var steps = uniqueStep.Value;
                var sb = new StringBuilder();
                var earliestStart = DateTime.MaxValue;
                var latestFinish = DateTime.MinValue;
                // -1 means no step has been seen yet. The value then holds the single thread id
                // shared by all steps, or 0 once two differ; for example, steps on threads 4, 4
                // and 9 give 0.
                int aggregateThreadId = -1;

                var stepSnapshots = new List<Step>();

                if (!steps.IsEmpty)
                {
                    // ConcurrentStack enumerates newest first, so reversing the ToArray snapshot
                    // visits steps in push order. Pushes made during the walk do not disturb it.
                    Enumerable.Reverse(steps
                        .ToArray())
                        .Foreach(x =>
                        {
                            sb.AppendFormat("{0}{1}{2}", new string('\t', 1), x.ToString(), Environment.NewLine);

                            if (aggregateThreadId == -1)
                            {
                                aggregateThreadId = x.ThreadId;
                            }
                            else if (aggregateThreadId != x.ThreadId)
                            {
                                aggregateThreadId = 0;
                            }

                            // Snapshot steps are listed but do not widen the time span.
                            if (!x.IsSnapshot)
                            {
                                if (x.StartTime < earliestStart)
                                {
                                    earliestStart = x.StartTime;
                                }

                                if (x.StopTime > latestFinish)
                                {
                                    latestFinish = x.StopTime;
                                }
                            }
                        });
                }

                // Example: a step starting at 0 ms that runs 200 ms and one starting at 100 ms
                // that runs 300 ms give earliest 0, latest 400 and elapsed 400.
                var elapsed = Convert.ToInt64((latestFinish - earliestStart).TotalMilliseconds);

                if (stepSnapshots.FirstOrDefault(x => x.Name == uniqueStep.Key && x.ElapsedMilliseconds == elapsed) == null)
                {
                    // The aggregate is created unstarted, so its ElapsedMilliseconds stays fixed
                    // at the computed span, and it carries the combined thread id.
                    stepSnapshots.Insert(0, new Step(uniqueStep.Key, earliestStart, elapsed, null, isSnapshot: false, isStarted: false, threadId: aggregateThreadId));
                }

                sortedSteps.AddRange(stepSnapshots);
            }

            return sortedSteps.OrderBy(x => x.StartTime);
        }

        static void StopAll()
        {
            // The flag is set before stopping, so StartStep calls arriving from now on return
            // Disposable.Empty.
            stopped = true;

            foreach (var steps in UniqueSteps.Values)
            {
                foreach (var step in steps)
                {
                    step.Stop();
                }
            }
        }

        static long actionCounter;
        static bool stopped;

        /// <summary>
        /// Lazy defers the logger lookup until the first Render.
        /// </summary>
        static readonly Lazy<ILog> Logger = new Lazy<ILog>(() => LogManager.GetLogger("BrariVan.Common.Diagnostic"));
        static readonly ConcurrentDictionary<string, ConcurrentStack<Step>> UniqueSteps = new ConcurrentDictionary<string, ConcurrentStack<Step>>();
    }
}
