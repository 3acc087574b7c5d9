/*
 * Exposes the action methods of one host object by their action reference, as hosted actions and
 * streaming hosted actions. At construction it scans the host object's interfaces and class for
 * methods marked with ActionAttribute whose signature fits a request-response or streaming shape.
 * For each match it closes a generic helper over the message types and calls it through a compiled
 * expression, which binds a typed delegate and hands it to the injected factory. The results are
 * stored in two dictionaries that GetAction and GetStreaming only read from. A null host object
 * yields empty dictionaries, so every lookup then throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BrariVan.Synapse.Client.Protocol;

namespace BrariVan.Synapse.Client.Internal
{
	internal class ActionHost : IActionHost
	{
		/// <summary>
		/// May be null. After construction it is only read for the type name in lookup error
		/// messages.
		/// </summary>
		private readonly object _actionHostObj;
		private readonly IHostedActionFactory _hostedActionFactory;
        /// <summary>
        /// Keyed by the reference the created action reports in its metadata, which is built from
        /// the attribute's Name rather than the method name.
        /// </summary>
        private readonly Dictionary<ActionReference, IHostedAction> _hostedActions;
		private readonly Dictionary<ActionReference, IHostedStreamingAction> _streamingHostedActions;

		/// <summary>
		/// Found by name string, so renaming CreateHostedActionInternal or
		/// CreateStreamingHostedActionInternal leaves these fields null and makes the first action
		/// creation fail.
		/// </summary>
		private static readonly MethodInfo CreateHostedActionMethodInfo = typeof (ActionHost).GetMethod("CreateHostedActionInternal", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		private static readonly MethodInfo CreateStreamingHostedActionMethodInfo = typeof (ActionHost).GetMethod("CreateStreamingHostedActionInternal", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

		public ActionHost(object actionHostObj, IHostedActionFactory hostedActionFactory)
		{
			_actionHostObj = actionHostObj;
			_hostedActionFactory = hostedActionFactory;

		    // Without a host object there is nothing to scan, but both dictionaries must still
		    // exist so the lookups throw InvalidOperationException and not NullReferenceException.
		    if (actionHostObj == null)
		    {
                _hostedActions = new Dictionary<ActionReference, IHostedAction>();
                _streamingHostedActions = new Dictionary<ActionReference, IHostedStreamingAction>();
		        return;
		    }

			// ToDictionary throws on duplicate action names, e.g. the same name declared on two
			// interfaces or on an interface and another method of the class.
			_hostedActions = GetActionMethods(actionHostObj.GetType())
				.Where(x => IsActionImplementation(x.Item1))
				.Select(x => CreateHostedAction(new ActionReference(x.Item2.Name), actionHostObj, x.Item1))
				.ToDictionary(x => x.Metadata.Reference, x => x);

			// Second pass over the same method list, keeping only the IObservable-returning shape.
			// A method can't match both shapes because its return type is either Task<> or
			// IObservable<>.
			_streamingHostedActions = GetActionMethods(actionHostObj.GetType())
				.Where(x => IsStreamingActionImplementation(x.Item1))
				.Select(x => CreateStreamingHostedAction(new ActionReference(x.Item2.Name), actionHostObj, x.Item1))
				.ToDictionary(x => x.Metadata.Reference, x => x);
		}

		/// <summary>
		/// Throws InvalidOperationException for an unknown reference instead of returning null, so
		/// callers never get a missing action.
		/// </summary>
		public IHostedAction GetAction(ActionReference actionReference)
		{
			IHostedAction hostedAction;
			if (!_hostedActions.TryGetValue(actionReference, out hostedAction))
			{
				throw new InvalidOperationException(string.Format("Implementation of action {0} is not provided by type {1}", actionReference, _actionHostObj != null ? _actionHostObj.GetType().FullName : "<none>"));
			}
			return hostedAction;
		}

		public IHostedStreamingAction GetStreaming(ActionReference actionReference)
		{
			IHostedStreamingAction hostedAction;
			if (!_streamingHostedActions.TryGetValue(actionReference, out hostedAction))
			{
				throw new InvalidOperationException(string.Format("Implementation of streaming action {0} is not provided by type {1}", actionReference, _actionHostObj != null ? _actionHostObj.GetType().FullName : "<none>"));
			}
			return hostedAction;
		}

		/// <summary>
		/// Yields each method together with its first ActionAttribute, already filtered to the two
		/// supported signatures. Interface methods are returned as declared on the interface, and
		/// the delegate built from them later dispatches to the host object's implementation.
		/// </summary>
		private static IEnumerable<Tuple<MethodInfo, ActionAttribute>> GetActionMethods(Type type)
		{
			// Interfaces come first, and the class itself is included; a class method that
			// implements a marked interface method is taken from the interface only.
			var interfaceActionTargets = new HashSet<RuntimeMethodHandle>(type.GetInterfaces()
				.Select(type.GetInterfaceMap)
				.SelectMany(map => map.InterfaceMethods.Select((m, i) => new {m, target = map.TargetMethods[i]}))
				.Where(x => x.m.IsDefined(typeof (ActionAttribute), true))
				.Select(x => x.target.MethodHandle));
			// A method with the attribute but the wrong signature is silently dropped here and is
			// not reported.
			return type.GetInterfaces()
				.Concat(new[] {type})
				.SelectMany(x => x.GetMethods())
				.Select(method => new
								  {
									  method,
									  attribute = method.GetCustomAttributes(typeof (ActionAttribute), true).OfType<ActionAttribute>().FirstOrDefault()
								  })
				.Where(a => a.attribute != null && (IsActionImplementation(a.method) || IsStreamingActionImplementation(a.method)))
				.Where(a => a.method.DeclaringType.IsInterface || !interfaceActionTargets.Contains(a.method.MethodHandle))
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
		/// Requires exactly two parameters, with the second of exactly IInvocationContext and no
		/// derived type. Both the first parameter type and the single generic return argument must
		/// carry MessageAttribute. Example: Task&lt;Reply&gt; Run(Request r, IInvocationContext c)
		/// matches when Request and Reply are marked, but Task&lt;string&gt; fails because string
		/// has no MessageAttribute.
		/// </summary>
		private static bool IsActionImplementation(MethodInfo methodInfo, Type returnType)
		{
			var parameters = methodInfo.GetParameters();
			return methodInfo.ReturnType.IsGenericType
				&& methodInfo.ReturnType.GetGenericTypeDefinition() == returnType
				&& methodInfo.ReturnType.GetGenericArguments().Length == 1
				&& methodInfo.ReturnType.GetGenericArguments()[0].GetCustomAttributes(typeof (MessageAttribute), true).Any()
				&& parameters.Length == 2
				&& parameters[0].ParameterType.GetCustomAttributes(typeof (MessageAttribute), true).Any()
				&& parameters[1].ParameterType == typeof (IInvocationContext);
		}

		/// <summary>
		/// Must stay an instance method with this parameter order, because the expression built in
		/// CreateHostedAction calls it on the ActionHost parameter with (reference, method, host
		/// object).
		/// </summary>
		private IHostedAction CreateHostedActionInternal<TIn, TOut>(ActionReference actionReference, MethodInfo actionMethod, object actionHostObj)
		{
			var action = (Func<TIn, IInvocationContext, Task<TOut>>) Delegate.CreateDelegate(typeof (Func<TIn, IInvocationContext, Task<TOut>>), actionHostObj, actionMethod);
			return _hostedActionFactory.CreateHostedAction(actionReference, action);
		}

		private IHostedAction CreateHostedAction(ActionReference actionReference, object actionHostObj, MethodInfo actionMethodInfo)
		{
			// For Task<Reply> Run(Request, IInvocationContext) this gives [Request, Reply], which
			// closes CreateHostedActionInternal<Request, Reply>.
			var typeArguments = new[] {actionMethodInfo.GetParameters()[0].ParameterType, actionMethodInfo.ReturnType.GetGenericArguments()[0]};
			var actionHostParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (ActionHost), "actionHost");
			var actionHostObjParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (object), "actionHostObj");
			var actionReferenceParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (ActionReference), "actionReference");
			var actionMethodInfoParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (MethodInfo), "actionMethodInfo");
			var createHostedAction = CreateHostedActionMethodInfo.MakeGenericMethod(typeArguments);
			// The lambda takes (host, hostObj, reference, method), but the call passes them on as
			// (reference, method, hostObj) to match the internal method's signature.
			var lambda = System.Linq.Expressions.Expression.Lambda<Func<ActionHost, object, ActionReference, MethodInfo, IHostedAction>>(
				System.Linq.Expressions.Expression.Call(actionHostParameterExpression, createHostedAction, actionReferenceParameterExpression, actionMethodInfoParameterExpression, actionHostObjParameterExpression),
				actionHostParameterExpression,
				actionHostObjParameterExpression,
				actionReferenceParameterExpression,
				actionMethodInfoParameterExpression);
			// A new expression is compiled for each action, and only during construction.
			return lambda.Compile().Invoke(this, actionHostObj, actionReference, actionMethodInfo);
		}

		private IHostedStreamingAction CreateStreamingHostedActionInternal<TIn, TOut>(ActionReference actionReference, MethodInfo actionMethod, object actionHostObj)
		{
			var action = (Func<TIn, IInvocationContext, IObservable<TOut>>) Delegate.CreateDelegate(typeof (Func<TIn, IInvocationContext, IObservable<TOut>>), actionHostObj, actionMethod);
			return _hostedActionFactory.CreateHostedStreamingAction(actionReference, action);
		}

		/// <summary>
		/// Mirrors CreateHostedAction step for step, but targets the streaming internal method and
		/// the IObservable&lt;TOut&gt; delegate.
		/// </summary>
		private IHostedStreamingAction CreateStreamingHostedAction(ActionReference actionReference, object actionHostObj, MethodInfo actionMethodInfo)
		{
			var typeArguments = new[] {actionMethodInfo.GetParameters()[0].ParameterType, actionMethodInfo.ReturnType.GetGenericArguments()[0]};
			var actionHostParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (ActionHost), "actionHost");
			var actionHostObjParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (object), "actionHostObj");
			var actionReferenceParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (ActionReference), "actionReference");
			var actionMethodInfoParameterExpression = System.Linq.Expressions.Expression.Parameter(typeof (MethodInfo), "actionMethodInfo");
			var createHostedAction = CreateStreamingHostedActionMethodInfo.MakeGenericMethod(typeArguments);
			var lambda = System.Linq.Expressions.Expression.Lambda<Func<ActionHost, object, ActionReference, MethodInfo, IHostedStreamingAction>>(
				System.Linq.Expressions.Expression.Call(actionHostParameterExpression, createHostedAction, actionReferenceParameterExpression, actionMethodInfoParameterExpression, actionHostObjParameterExpression),
				actionHostParameterExpression,
				actionHostObjParameterExpression,
				actionReferenceParameterExpression,
				actionMethodInfoParameterExpression);
			return lambda.Compile().Invoke(this, actionHostObj, actionReference, actionMethodInfo);
		}
	}
}
