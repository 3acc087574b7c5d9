/*
 * Turns typed state into StateData holding a JObject, and turns it back. Both directions first
 * check for a JObject value, which passes through unchanged. For other types, GetCustomSerializer
 * looks for a one-step converter to JObject and a one-step converter back, and wraps them in a
 * SerializationDescriptor. Without such a pair, Json.NET converts the value inside a
 * Container<TState>. With a pair, the converter's JObject is stored inside a Container<JObject>,
 * which GetCustomSerializerDataSource unwraps on reading. Converter factories are resolved from
 * the prerequisite repository through a visitor on each call, and continuations run on the
 * background factory's scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;
using Newtonsoft.Json.Linq;

namespace GarlaTro.UI.StateSerialization
{
	internal sealed class StateDataSerializer : IStateDataSerializer
	{
		private static readonly ILog Logger = LogManager.GetLogger<StateDataSerializer>();

		private readonly IStateConverterRepository _stateConverterRepository;

		/// <summary>
		/// Supplies the scheduler for every continuation here, and also runs the default Json.NET
		/// conversion off the caller's thread.
		/// </summary>
		private readonly System.Threading.Tasks.TaskFactory _backgroundTaskFactory;

		private readonly IPrerequisiteRepository _prerequisiteRepository;

		public StateDataSerializer(IStateConverterRepository stateConverterRepository, IPrerequisiteRepository prerequisiteRepository, System.Threading.Tasks.TaskFactory backgroundTaskFactory)
		{
			Guard.ArgumentIsNotNull<IStateConverterRepository>(stateConverterRepository, "stateConverterRepository", null);
			Guard.ArgumentIsNotNull<System.Threading.Tasks.TaskFactory>(backgroundTaskFactory, "backgroundTaskFactory", null);
			Guard.ArgumentIsNotNull<System.Threading.Tasks.TaskFactory>(backgroundTaskFactory, "backgroundTaskFactory", null);
			this._stateConverterRepository = stateConverterRepository;
			this._prerequisiteRepository = prerequisiteRepository;
			this._backgroundTaskFactory = backgroundTaskFactory;
		}

		public System.Threading.Tasks.Task<StateData> SerializeAsync<TState>(StateKey<TState> stateKey, TState state)
		{
			// A JObject state is stored as given, without the Container wrapper the other paths
			// add; this matches DeserializeAsync returning Data unchanged when TState is JObject.
			JObject jObject = (object)state as JObject;
			if (jObject != null)
			{
				return ThreadingExtensions.FromValue<StateData>(new StateData(stateKey, jObject));
			}
			// The lookup continuation yields a task of a task, so Unwrap flattens it into the
			// inner serialization's task.
			return this.GetCustomSerializer<TState, JObject>(stateKey).ContinueSynchronouslyWith<Container<SerializationDescriptor<TState, JObject>>, System.Threading.Tasks.Task<StateData>>((System.Threading.Tasks.Task<Container<SerializationDescriptor<TState, JObject>>> customSerializerTask) => {
				if (!customSerializerTask.Result.HasValue)
				{
					// No usable converter pair: Json.NET serializes the state wrapped in
					// Container<TState>, and the default read path in DeserializeAsync expects
					// that same shape.
					return this._backgroundTaskFactory.StartNew<StateData>(() => new StateData(stateKey, JObject.FromObject(new Container<TState>(state))));
				}
				// The converter's JObject is wrapped in Container<JObject>, and
				// GetCustomSerializerDataSource strips that wrapper again before deserializing.
				return customSerializerTask.Result.Value.GetSerialized(state).ContinueSynchronouslyWith<JObject, StateData>((System.Threading.Tasks.Task<JObject> t) => new StateData(stateKey, JObject.FromObject(new Container<JObject>(t.Result))), this._backgroundTaskFactory.Scheduler);
			}, this._backgroundTaskFactory.Scheduler).Unwrap<StateData>(this._backgroundTaskFactory.Scheduler);
		}

		public System.Threading.Tasks.Task<TState> DeserializeAsync<TState>(StateKey<TState> stateKey, StateData stateData)
		{
			System.Threading.Tasks.Task<TState> continueSynchronouslyWith;
			// Guard checks that the data was written under this exact key; conversion between
			// different keys is not done here.
			Guard.AreEqual<StateKey>(stateKey, stateData.StateKey, null);
			if (typeof(TState) == typeof(JObject))
			{
				continueSynchronouslyWith = ThreadingExtensions.FromValue<TState>((TState)(object)stateData.Data);
			}
			else
			{
				// Uses the same lookup as SerializeAsync. A type with a converter pair is read by
				// its deserialization converter, and any other type is read from the
				// Container<TState> shape.
				continueSynchronouslyWith = this.GetCustomSerializer<TState, JObject>(stateKey).ContinueSynchronouslyWith<Container<SerializationDescriptor<TState, JObject>>, System.Threading.Tasks.Task<TState>>((System.Threading.Tasks.Task<Container<SerializationDescriptor<TState, JObject>>> customSerializer) => {
					if (!customSerializer.Result.HasValue)
					{
						return this._backgroundTaskFactory.StartNew<TState>(() => stateData.Data.ToObject<Container<TState>>().Value);
					}
					return customSerializer.Result.Value.GetDeserialized(StateDataSerializer.GetCustomSerializerDataSource<TState>(stateData.Data));
				}, this._backgroundTaskFactory.Scheduler).Unwrap<TState>(this._backgroundTaskFactory.Scheduler).ContinueSynchronouslyWith<TState, TState>((System.Threading.Tasks.Task<TState> deserializationTask) => {
					// Logs the failure with the requested type and the stored key. Reading Result
					// afterwards rethrows it, so the error is logged and still passed on rather
					// than swallowed.
					if (deserializationTask.Exception != null)
					{
						object[] fullName = new object[] { typeof(TState).FullName, stateData.StateKey };
						StateDataSerializer.Logger.ErrorFormat("Error reading type {0} from state data object containing type {1}", deserializationTask.Exception, fullName);
					}
					return deserializationTask.Result;
				}, this._backgroundTaskFactory.Scheduler);
			}
			return continueSynchronouslyWith;
		}

		private static JObject GetCustomSerializerDataSource<TState>(JObject originalData)
		{
			JObject jObject;
			try
			{
				// Data from the custom path is a Container<JObject>, and its inner value is what
				// the converter receives. If the container is empty or the data does not fit that
				// shape, the whole object is passed on instead.
				Container<JObject> container = originalData.ToObject<Container<JObject>>();
				if (!container.HasValue)
				{
					jObject = originalData;
				}
				else
				{
					jObject = container.Value;
				}
			}
			catch (Exception)
			{
				jObject = originalData;
			}
			return jObject;
		}

		private System.Threading.Tasks.Task<Container<SerializationDescriptor<TState, TCustomSerialized>>> GetCustomSerializer<TState, TCustomSerialized>(StateKey<TState> stateKey)
		{
			StateKey<TCustomSerialized> customStateKey = stateKey.ChangeType<TCustomSerialized>();
			// Both directions are requested before either is awaited, so the two lookups run
			// concurrently.
			System.Threading.Tasks.Task<Container<BaseStateDataConverterMetadata[]>> serializationChainTask = this._stateConverterRepository.FindConverterChainAsync(stateKey, customStateKey);
			System.Threading.Tasks.Task<Container<BaseStateDataConverterMetadata[]>> deserializationChainTask = this._stateConverterRepository.FindConverterChainAsync(customStateKey, stateKey);
			return this._backgroundTaskFactory.ContinueWhenAll<Container<BaseStateDataConverterMetadata[]>, Container<SerializationDescriptor<TState, TCustomSerialized>>>(new System.Threading.Tasks.Task<Container<BaseStateDataConverterMetadata[]>>[] { serializationChainTask, deserializationChainTask }, (System.Threading.Tasks.Task<Container<BaseStateDataConverterMetadata[]>>[] tasks) => {
				// A missing chain is treated as an empty one.
				BaseStateDataConverterMetadata[] serializationChain = serializationChainTask.Result.GetValueOrDefault(new BaseStateDataConverterMetadata[0]);
				BaseStateDataConverterMetadata[] deserializationChain = deserializationChainTask.Result.GetValueOrDefault(new BaseStateDataConverterMetadata[0]);
				// Only direct one-step converters qualify. For example, a chain of two converters
				// from the state type to JObject has Length 2, so the empty container is returned
				// and the default Container<TState> serialization applies.
				if (serializationChain.Length == 1 && deserializationChain.Length == 1)
				{
					return new Container<SerializationDescriptor<TState, TCustomSerialized>>(new SerializationDescriptor<TState, TCustomSerialized>(this._prerequisiteRepository, serializationChain[0], deserializationChain[0], this._backgroundTaskFactory.Scheduler));
				}
				return new Container<SerializationDescriptor<TState, TCustomSerialized>>();
			});
		}
        
		/// <summary>
		/// Holds the converter metadata for each direction and builds a fresh factory on every
		/// call, so the converter instance is fetched from the prerequisite repository each time.
		/// </summary>
		private class SerializationDescriptor<TState, TSerialized>
		{
			private readonly IPrerequisiteRepository _repository;

			private readonly BaseStateDataConverterMetadata _serializationConverterPrerequisite;

			private readonly BaseStateDataConverterMetadata _deserializationConverterPrerequisite;

			private readonly System.Threading.Tasks.TaskScheduler _taskScheduler;

			public SerializationDescriptor(IPrerequisiteRepository repository, BaseStateDataConverterMetadata serializationConverterPrerequisite, BaseStateDataConverterMetadata deserializationConverterPrerequisite, System.Threading.Tasks.TaskScheduler taskScheduler)
			{
				this._repository = repository;
				this._serializationConverterPrerequisite = serializationConverterPrerequisite;
				this._deserializationConverterPrerequisite = deserializationConverterPrerequisite;
				this._taskScheduler = taskScheduler;
			}

			public System.Threading.Tasks.Task<TState> GetDeserialized(TSerialized serialized)
			{
				StateDataSerializer.SerializationDescriptor<TState, TSerialized>.FactoryPrerequisiteVisitor factoryPrerequisiteVisitor = new StateDataSerializer.SerializationDescriptor<TState, TSerialized>.FactoryPrerequisiteVisitor(this._repository, this._taskScheduler);
				// Accept dispatches to the visitor's generic Visit with the metadata's own type
				// arguments; the cast below only succeeds when those are TSerialized to TState.
				this._deserializationConverterPrerequisite.Accept(factoryPrerequisiteVisitor);
				return ((IFactory<TSerialized, System.Threading.Tasks.Task<TState>>)factoryPrerequisiteVisitor.Factory).Create(serialized);
			}

			public System.Threading.Tasks.Task<TSerialized> GetSerialized(TState state)
			{
				StateDataSerializer.SerializationDescriptor<TState, TSerialized>.FactoryPrerequisiteVisitor factoryPrerequisiteVisitor = new StateDataSerializer.SerializationDescriptor<TState, TSerialized>.FactoryPrerequisiteVisitor(this._repository, this._taskScheduler);
				this._serializationConverterPrerequisite.Accept(factoryPrerequisiteVisitor);
				return ((IFactory<TState, System.Threading.Tasks.Task<TSerialized>>)factoryPrerequisiteVisitor.Factory).Create(state);
			}

			/// <summary>
			/// Adapts a converter prerequisite into a factory: the converter is obtained
			/// asynchronously from the repository, and its Create is applied once it is available.
			/// </summary>
			private class FactoryPrerequisiteDescriptor<TSource, TTarget, TDirect> : IFactory<TSource, System.Threading.Tasks.Task<TTarget>> where TDirect : IFactory<TSource, System.Threading.Tasks.Task<TTarget>>
			{
				private readonly IPrerequisiteRepository _repository;

				private readonly Prerequisite<TDirect> _prerequisite;

				private readonly System.Threading.Tasks.TaskScheduler _taskScheduler;

				public FactoryPrerequisiteDescriptor(IPrerequisiteRepository repository, Prerequisite<TDirect> prerequisite, System.Threading.Tasks.TaskScheduler taskScheduler)
				{
					this._repository = repository;
					this._prerequisite = prerequisite;
					this._taskScheduler = taskScheduler;
				}

				public System.Threading.Tasks.Task<TTarget> Create(TSource param)
				{
					// GetValueAsync yields the converter, whose Create returns another task;
					// Unwrap makes the returned task complete only when that conversion does.
					return this._repository.GetValueAsync<TDirect>(this._prerequisite).ContinueSynchronouslyWith<TDirect, System.Threading.Tasks.Task<TTarget>>((System.Threading.Tasks.Task<TDirect> t) => t.Result.Create(param), this._taskScheduler).Unwrap<TTarget>(this._taskScheduler);
				}
			}

			private class FactoryPrerequisiteVisitor : IStateDataConverterMetadataVisitor
			{
				private readonly IPrerequisiteRepository _repository;

				private readonly System.Threading.Tasks.TaskScheduler _taskScheduler;

				/// <summary>
				/// Stays null until an Accept call reaches Visit; each descriptor call uses a new
				/// visitor, so no factory carries over between calls.
				/// </summary>
				private object _factory;

				public object Factory
				{
					get
					{
						return this._factory;
					}
				}

				public FactoryPrerequisiteVisitor(IPrerequisiteRepository repository, System.Threading.Tasks.TaskScheduler taskScheduler)
				{
					this._repository = repository;
					this._taskScheduler = taskScheduler;
				}

				public void Visit<TSource, TTarget, TPrerequisite>(StateDataConverterMetadata<TSource, TTarget, TPrerequisite> typedMetadata)
					where TPrerequisite : IFactory<TSource, System.Threading.Tasks.Task<TTarget>>
				{
					this._factory = new StateDataSerializer.SerializationDescriptor<TState, TSerialized>.FactoryPrerequisiteDescriptor<TSource, TTarget, TPrerequisite>(this._repository, typedMetadata.ConverterPrerequisite, this._taskScheduler);
				}
			}
		}
	}
}
