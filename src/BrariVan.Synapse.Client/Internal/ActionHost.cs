/*
 * Turns the methods of a user-supplied object into hosted actions that can be looked up by action
 * reference. At construction, reflection finds methods marked with ActionAttribute whose shape
 * fits a request/response action (Task<T> result) or a streaming action (IObservable<T> result).
 * Each one is bound to the object as a typed delegate and passed to the hosted action factory. The
 * message types are only known at runtime, so a compiled expression calls a private generic helper
 * with the right type arguments. After that, lookups only read the two dictionaries built once in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
    internal class ActionHost : IActionHost
    {
        /// <summary>
        /// The method is found by its string name; if the helper is renamed, this field is null and
        /// every CreateHostedAction call fails at MakeGenericMethod.
        /// </summary>
        private static readonly MethodInfo CreateHostedActionMethodInfo
            = typeof (ActionHost).GetMethod("CreateHostedActionInternal",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        private static readonly MethodInfo CreateStreamingHostedActionMethodInfo
            = typeof (ActionHost).GetMethod("CreateStreamingHostedActionInternal",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>
        /// Filled once in the constructor and only read afterwards.
        /// </summary>
        private readonly Dictionary<ActionReference, IHostedAction> _hostedActions;
        private readonly Dictionary<ActionReference, IHostedStreamingAction> _streamingHostedActions;
        private readonly object _actionHostObj;
        private readonly IHostedActionFactory _hostedActionFactory;

        public ActionHost(object actionHostObj, IHostedActionFactory hostedActionFactory)
        {
            _actionHostObj = actionHostObj;
            _hostedActionFactory = hostedActionFactory;
            // Without a host object both dictionaries stay empty, so every GetAction and
            // GetStreaming call throws InvalidOperationException.
            if (actionHostObj == null)
            {
                _hostedActions = new Dictionary<ActionReference, IHostedAction>();
                _streamingHostedActions = new Dictionary<ActionReference, IHostedStreamingAction>();
            }
            else
            {
                // ToDictionary throws if two methods share one action name. A class method that
                // implements a marked interface method is taken from the interface only.
                _hostedActions = GetActionMethods(actionHostObj.GetType())
                    .Where(x => IsActionImplementation(x.Item1))
                    .Select(x => CreateHostedAction(new ActionReference(x.Item2.Name), actionHostObj, x.Item1))
                    .ToDictionary(x => x.Metadata.Reference, x => x);

                // A second reflection pass over the same type, filtered to IObservable-returning
                // methods.
                _streamingHostedActions = GetActionMethods(actionHostObj.GetType())
                    .Where(x => IsStreamingActionImplementation(x.Item1))
                    .Select(x =>
                        CreateStreamingHostedAction(new ActionReference(x.Item2.Name), actionHostObj, x.Item1))
                    .ToDictionary(x => x.Metadata.Reference, x => x);
            }
        }

        /// <summary>
        /// Throws rather than returning null when no action is registered under the reference.
        /// </summary>
        public IHostedAction GetAction(ActionReference actionReference)
        {
            IHostedAction actionHost;
            if (!_hostedActions.TryGetValue(actionReference, out actionHost))
            {
                throw new InvalidOperationException($"Implementation of action {actionReference} is not provided by type {@_actionHostObj?.GetType().FullName}");
            }
            return actionHost;
        }

        public IHostedStreamingAction GetStreaming(ActionReference actionReference)
        {
            IHostedStreamingAction actionHost;
            if (!_streamingHostedActions.TryGetValue(actionReference, out actionHost))
            {
                throw new InvalidOperationException($"Implementation of streaming action {actionReference} is not provided by type {@_actionHostObj?.GetType().FullName}");
            }
            return actionHost;
        }

        /// <summary>
        /// Returns each marked method once, paired with its ActionAttribute, whose Name becomes the
        /// action reference.
        /// </summary>
        private static IEnumerable<Tuple<MethodInfo, ActionAttribute>> GetActionMethods(Type type)
        {
            // Handles of class methods that implement a marked interface method. GetInterfaceMap
            // pairs InterfaceMethods[i] with TargetMethods[i], so the index links each interface
            // method to its implementation.
            var interfaceActionTargets = new HashSet<RuntimeMethodHandle>(type.GetInterfaces()
                .Select(type.GetInterfaceMap)
                .SelectMany(map => map.InterfaceMethods
                    .Select((m, i) => new {m, target = map.TargetMethods[i]}))
                .Where(x => x.m.IsDefined(typeof (ActionAttribute), true))
                .Select(x => x.target.MethodHandle));
            // Interface methods are always kept. A class method is dropped when it implements a
            // marked interface method, so an action declared on IFoo.X and also marked on the
            // class's X is registered only once, from IFoo. GetMethods without flags returns only
            // public methods.
            return type
                .GetInterfaces()
                .Concat(new[] {type})
                .SelectMany(x => x.GetMethods())
                .Select(method => new
                {
                    method,
                    attribute = method.GetCustomAttributes(typeof (ActionAttribute), true)
                        .OfType<ActionAttribute>()
                        .FirstOrDefault()
                })
                .Where(a => a.attribute != null)
                .Where(a => a.method.DeclaringType.IsInterface ||
                            !interfaceActionTargets.Contains(a.method.MethodHandle))
                .Where(a => IsActionImplementation(a.method) || IsStreamingActionImplementation(a.method))
                .Select(a => new Tuple<MethodInfo, ActionAttribute>(a.method, a.attribute));
        }

        private static bool IsStreamingActionImplementation(MethodInfo methodInfo)
        {
            return IsActionImplementation(methodInfo, typeof (IObservable<>));
        }

        private static bool IsActionImplementation(MethodInfo methodInfo)
        {
            return IsActionImplementation(methodInfo, typeof (Task<>));
        }

        /// <summary>
        /// Example: Task&lt;Reply&gt; Do(Request r, IInvocationContext c) qualifies when Reply and
        /// Request carry MessageAttribute. Do(Request r) fails the two-parameter check, and a
        /// second parameter of a type derived from IInvocationContext fails the exact type
        /// comparison.
        /// </summary>
        private static bool IsActionImplementation(MethodInfo methodInfo, Type returnType)
        {
            var paramInfos = methodInfo.GetParameters();
            return methodInfo.ReturnType.IsGenericType &&
                   methodInfo.ReturnType.GetGenericTypeDefinition() == returnType &&
                   methodInfo.ReturnType.GetGenericArguments().Length == 1 &&
                   methodInfo.ReturnType.GetGenericArguments()[0].GetCustomAttributes(typeof (MessageAttribute), true)
                       .Any() &&
                   paramInfos.Length == 2 &&
                   paramInfos[0].ParameterType.GetCustomAttributes(typeof (MessageAttribute), true).Any() &&
                   paramInfos[1].ParameterType == typeof (IInvocationContext);
        }

        [UsedImplicitly]
        private IHostedAction CreateHostedActionInternal<TIn, TOut>(ActionReference actionReference,
            MethodInfo actionMethod, object actionHostObj)
        {
            // Binds the method to actionHostObj as its target, with the exact Func shape that
            // IsActionImplementation checked.
            var func =
                (Func<TIn, IInvocationContext, Task<TOut>>)
                    Delegate.CreateDelegate(typeof (Func<TIn, IInvocationContext, Task<TOut>>), actionHostObj,
                        actionMethod);
            return _hostedActionFactory.CreateHostedAction(actionReference, func);
        }

        private IHostedAction CreateHostedAction(ActionReference actionReference, object actionHostObj,
            MethodInfo actionMethodInfo)
        {
            // TIn is the first parameter type and TOut is T from Task<T>; for Task<Reply>
            // Do(Request, IInvocationContext) this calls CreateHostedActionInternal<Request,
            // Reply>.
            var typeArgs = new[]
            {
                actionMethodInfo.GetParameters()[0].ParameterType,
                actionMethodInfo.ReturnType.GetGenericArguments()[0]
            };

            var @this = Expression.Parameter(typeof (ActionHost), "actionHost");
            var p1 = Expression.Parameter(typeof (object), nameof(actionHostObj));
            var p2 = Expression.Parameter(typeof (ActionReference), nameof(actionReference));
            var p3 = Expression.Parameter(typeof (MethodInfo), nameof(actionMethodInfo));

            var mi = CreateHostedActionMethodInfo.MakeGenericMethod(typeArgs);

            // Builds (actionHost, obj, reference, method) =>
            // actionHost.CreateHostedActionInternal<TIn, TOut>(reference, method, obj). The
            // arguments are passed as p2, p3, p1 because the helper takes the reference first and
            // the host object last.
            var expr =
                Expression
                    .Lambda<Func<ActionHost, object, ActionReference, MethodInfo, IHostedAction>>(
                        Expression.Call(@this, mi, p2, p3, p1), @this, p1, p2, p3);

            // Compiled anew for every action, so this cost is paid per method during construction.
            var func = expr.Compile();

            // Passing this makes the helper use this instance's _hostedActionFactory.
            return func(this, actionHostObj, actionReference, actionMethodInfo);
        }

        [UsedImplicitly]
        private IHostedStreamingAction CreateStreamingHostedActionInternal<TIn, TOut>(ActionReference actionReference,
            MethodInfo actionMethod, object actionHostObj)
        {
            // Same binding as the request/response helper, but for the IObservable<TOut> shape.
            var func =
                (Func<TIn, IInvocationContext, IObservable<TOut>>)
                    Delegate.CreateDelegate(typeof (Func<TIn, IInvocationContext, IObservable<TOut>>), actionHostObj,
                        actionMethod);
            return _hostedActionFactory.CreateHostedStreamingAction(actionReference, func);
        }

        private IHostedStreamingAction CreateStreamingHostedAction(ActionReference actionReference,
            object actionHostObj, MethodInfo actionMethodInfo)
        {
            // TOut comes from IObservable<T> instead of Task<T>.
            var typeArgs = new[]
            {
                actionMethodInfo.GetParameters()[0].ParameterType,
                actionMethodInfo.ReturnType.GetGenericArguments()[0]
            };

            var @this = Expression.Parameter(typeof (ActionHost), "actionHost");
            var p1 = Expression.Parameter(typeof (object), nameof(actionHostObj));
            var p2 = Expression.Parameter(typeof (ActionReference), nameof(actionReference));
            var p3 = Expression.Parameter(typeof (MethodInfo), nameof(actionMethodInfo));

            var mi = CreateStreamingHostedActionMethodInfo.MakeGenericMethod(typeArgs);

            // Same expression shape as in CreateHostedAction, calling the streaming helper.
            var expr =
                Expression
                    .Lambda<Func<ActionHost, object, ActionReference, MethodInfo, IHostedStreamingAction>>(
                        Expression.Call(@this, mi, p2, p3, p1), @this, p1, p2, p3);

            var func = expr.Compile();

            return func(this, actionHostObj, actionReference, actionMethodInfo);
        }
    }
}
