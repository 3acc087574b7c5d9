/*
 * Serves the Synapse action calls by turning each incoming message into UiKey values or
 * deserialized layouts, calling the matching IAmbassadorController method, and building a reply
 * message from its result. Every reply is built in a continuation that runs on the scheduler given
 * at construction. Entry-point errors go to the strategy's HandleError and still fault the reply,
 * while layout load and shutdown errors go to HandleOrRethrow.
 */
using System.Linq;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Synapse.Client;

using GarlaTro.Contracts;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.Ambassador.Synapse
{
	internal sealed class AmbassadorControllerActionHost : IAmbassador1ActionHost
	{
		public AmbassadorControllerActionHost(IAmbassadorController controller, ISerializer serializer, IExceptionHandlingStrategy exceptionHandlingStrategy, TaskScheduler taskScheduler)
		{
			Guard.ArgumentIsNotNull(controller, "controller");
			Guard.ArgumentIsNotNull(serializer, "serializer");
			Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");
			Guard.ArgumentIsNotNull(taskScheduler, "taskScheduler");

			_controller = controller;
			_serializer = serializer;
			_exceptionHandlingStrategy = exceptionHandlingStrategy;
			_taskScheduler = taskScheduler;
		}

		public Task<UiKeyMessage1> OpenViewFromEntryPoint1(EntyPointMessage1 message, IInvocationContext invocationContext)
		{
			Guard.ArgumentIsNotNull(message, "message");
			Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

			var entryPointKey = UiKey.Create(message.EntryPointKey.Value);
			var correlationId = UiKey.Create(message.CorrelationId.Value);

			// Passing null as the serialized state opens the view with no saved state;
			// OpenViewFromEntryPoint2 is the variant that forwards one.
			return _controller.OpenViewFromEntryPointAsync(entryPointKey, correlationId, null)
				.ContinueSynchronouslyWith(task =>
				{
					if (task.Exception != null)
					{
						// Reporting the error does not end the continuation: task.Result below
						// rethrows it, so the caller's task faults after the strategy has seen it.
						_exceptionHandlingStrategy.HandleError(task.Exception);
					}

					return UiKeyMessage1.NewBuilder()
						.SetValue(task.Result.ToString()).Build();
				}, _taskScheduler);
		}

		public Task<UiKeyMessage1> OpenViewFromEntryPoint2(OpenViewFromEntryPointRequestMessage1 message, IInvocationContext invocationContext)
		{
			Guard.ArgumentIsNotNull(message, "message");
			Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

			// The keys come from the nested EntryPoint part, the same fields the first variant
			// reads from the top-level message.
			var entryPointKey = UiKey.Create(message.EntryPoint.EntryPointKey.Value);
			var correlationId = UiKey.Create(message.EntryPoint.CorrelationId.Value);

			return _controller.OpenViewFromEntryPointAsync(entryPointKey, correlationId, message.SerializedState)
				.ContinueSynchronouslyWith(task =>
				{
					if (task.Exception != null)
					{
						_exceptionHandlingStrategy.HandleError(task.Exception);
					}

					return UiKeyMessage1.NewBuilder()
						.SetValue(task.Result.ToString()).Build();
				}, _taskScheduler);
		}

		public Task<VoidMessage1> LoadLayout1(AmbassadorComponentLayoutCollectionMessage1 message, IInvocationContext invocationContext)
		{
			Guard.ArgumentIsNotNull(message, "message");
			Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

			// Items are deserialized one by one in their given order, so layout[i] matches item i,
			// and an empty collection yields an empty layout array. This runs before any task is
			// made, so a deserialization error is thrown from the method itself instead of
			// faulting the returned task.
			var serializedLayout = message.Items.ToArray();

			var layout = new BaseAmbassadorComponentLayout[serializedLayout.Length];

			for (var i = 0; i < serializedLayout.Length; i++)
			{
				layout[i] = _serializer.DeserializeFromString<BaseAmbassadorComponentLayout>(serializedLayout[i]);
			}

			return _controller.LoadLayoutAsync(layout)
				.ContinueSynchronouslyWith(task =>
				{
					if (task.Exception != null)
					{
						// If HandleOrRethrow returns without throwing, the fault is absorbed and
						// the caller still receives VoidMessage1.Instance.
						_exceptionHandlingStrategy.HandleOrRethrow(task.Exception);
					}

					return VoidMessage1.Instance;
				}, _taskScheduler);
		}

		public Task<AmbassadorComponentLayoutCollectionMessage1> GetLayout1(VoidMessage1 message, IInvocationContext invocationContext)
		{
			Guard.ArgumentIsNotNull(message, "message");
			Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

			return _controller.GetLayoutAsync()
				.ContinueSynchronouslyWith(task =>
				{
					// No error check here: if GetLayoutAsync faulted, reading Result throws and
					// the reply task faults without going through the strategy.
					var layout = task.Result;

					var serializedLayout = new string[layout.Length];

					for (var i = 0; i < layout.Length; i++)
					{
						serializedLayout[i] = _serializer.SerializeToString(layout[i]);
					}

					return AmbassadorComponentLayoutCollectionMessage1.NewBuilder()
						.SetItems(serializedLayout).Build();
				}, _taskScheduler);
		}

		public Task<VoidMessage1> ShutdownApplication1(VoidMessage1 message, IInvocationContext invocationContext)
		{
			Guard.ArgumentIsNotNull(message, "message");
			Guard.ArgumentIsNotNull(invocationContext, "invocationContext");

			return _controller.ShutdownApplicationAsync()
				.ContinueSynchronouslyWith(task =>
				{
					if (task.Exception != null)
					{
						_exceptionHandlingStrategy.HandleOrRethrow(task.Exception);
					}

					return VoidMessage1.Instance;
				}, _taskScheduler);
		}

		public Task<BooleanMessage1> BringToFront1(UiKeyMessage1 message, IInvocationContext invocationContext)
		{
			// Unlike the other actions, this one has no argument guards and no error strategy, so
			// a failed BringToFront faults the reply through task.Result.
			return _controller.BringToFront(UiKey.Create(message.Value))
				.ContinueWith(task => BooleanMessage1.NewBuilder().SetValue(task.Result).Build(),
					_taskScheduler);
		}

		private readonly IAmbassadorController _controller;
		private readonly ISerializer _serializer;
		private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
		private readonly TaskScheduler _taskScheduler;
	}
}
