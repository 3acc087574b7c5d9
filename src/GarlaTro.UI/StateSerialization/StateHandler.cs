/*
 * Reads and writes state for a key, converting data stored under a different key through a
 * registered chain of converters. Writing and same-key reading go straight to the
 * IStateDataSerializer. When the keys differ, the converter repository supplies a chain from the
 * stored key to the requested one. ConvertFactoryBuilderVisitor deserializes the data as the first
 * link's source type and uses ConverterMetadataVisitor to fold the chain into one factory, each
 * visit producing a new holder that composes the earlier converters with the next. Converter
 * instances arrive as tasks from the prerequisite repository, and all continuations run on the
 * background factory's scheduler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.StateSerialization
{
	internal sealed class StateHandler : IStateHandler
	{
		private readonly IStateConverterRepository _converterRepository;

		private readonly IPrerequisiteRepository _prerequisiteRepository;

		private readonly IStateDataSerializer _stateDataSerializer;

		private readonly TaskFactory _backgroundTaskFactory;

		public StateHandler(IStateConverterRepository converterRepository, IPrerequisiteRepository prerequisiteRepository, IStateDataSerializer stateDataSerializer, TaskFactory backgroundTaskFactory)
		{
			Guard.ArgumentIsNotNull<IStateConverterRepository>(converterRepository, "converterRepository", null);
			Guard.ArgumentIsNotNull<IPrerequisiteRepository>(prerequisiteRepository, "prerequisiteRepository", null);
			Guard.ArgumentIsNotNull<TaskFactory>(backgroundTaskFactory, "backgroundTaskFactory", null);
			Guard.ArgumentIsNotNull<IStateDataSerializer>(stateDataSerializer, "stateDataSerializer", null);
			this._converterRepository = converterRepository;
			this._prerequisiteRepository = prerequisiteRepository;
			this._stateDataSerializer = stateDataSerializer;
			this._backgroundTaskFactory = backgroundTaskFactory;
		}

		public Task<TState> ReadStateAsync<TState>(StateKey<TState> stateKey, StateData stateData)
		{
			Task<TState> task;
			if (stateData == null)
			{
				// Null data gives a faulted task instead of an exception thrown to the caller.
				task = ThreadingExtensions.FromException<TState>(new InvalidOperationException("StateHandler can not deserialize object. Provided state data can not be null."));
			}
			else if (!stateData.StateKey.Equals((StateKey)stateKey))
			{
				// The chain runs from the stored key to the requested key. If the lookup itself
				// fails, reading Result rethrows inside this continuation, so the returned task
				// fails as well.
				task = this._converterRepository.FindConverterChainAsync(stateData.StateKey, (StateKey)stateKey).ContinueWith<Task<TState>>((Task<Container<BaseStateDataConverterMetadata[]>> chainTask) => {
					if (!chainTask.Result.HasValue)
					{
						return ThreadingExtensions.FromException<TState>(new InvalidOperationException(string.Format("There is no registered converter sequence that can convert from '{0}' to '{1}'", stateData.StateKey, stateKey)));
					}
					BaseStateDataConverterMetadata[] value = chainTask.Result.Value;
					// A found chain must have at least one link, since an empty chain could not
					// convert anything.
					Guard.IsTrue(value != null && value.Length != 0, (Func<string>)null);
					StateHandler.ConvertFactoryBuilderVisitor<TState> convertFactoryBuilderVisitor = new StateHandler.ConvertFactoryBuilderVisitor<TState>(value, this._prerequisiteRepository, this._stateDataSerializer, this._backgroundTaskFactory, stateData);
					// The first link is visited so that its source type, the type the data was
					// stored as, becomes the generic argument used for deserializing.
					value[0].Accept(convertFactoryBuilderVisitor);
					return convertFactoryBuilderVisitor.ConvertionResultTask;
				}, this._backgroundTaskFactory.Scheduler).Unwrap<TState>(this._backgroundTaskFactory.Scheduler);
			}
			else
			{
				// Same key, so the data is deserialized directly with no conversion.
				task = this._stateDataSerializer.DeserializeAsync<TState>(stateKey, stateData);
			}
			return task;
		}

		public Task<StateData> WriteStateAsync<T>(StateKey<T> stateKey, T state)
		{
			return this._stateDataSerializer.SerializeAsync<T>(stateKey, state);
		}

		private class ConvertFactoryBuilderVisitor<TResultState> : IStateDataConverterMetadataVisitor
		{
			private readonly BaseStateDataConverterMetadata[] _converterChain;

			private readonly IPrerequisiteRepository _prerequisiteRepository;

			private readonly IStateDataSerializer _stateDataSerializer;

			private readonly TaskFactory _backgroundTaskFactory;

			private readonly StateData _stateData;

			public Task<TResultState> ConvertionResultTask
			{
				get;
				private set;
			}

			public ConvertFactoryBuilderVisitor(BaseStateDataConverterMetadata[] converterChain, IPrerequisiteRepository prerequisiteRepository, IStateDataSerializer stateDataSerializer, TaskFactory backgroundTaskFactory, StateData stateData)
			{
				Guard.ArgumentIsNotNull<BaseStateDataConverterMetadata[]>(converterChain, "converterChain", null);
				this._converterChain = converterChain;
				this._prerequisiteRepository = prerequisiteRepository;
				this._stateDataSerializer = stateDataSerializer;
				this._backgroundTaskFactory = backgroundTaskFactory;
				this._stateData = stateData;
			}

			/// <summary>
			/// Receives the first link's metadata. Its type arguments are used only for the
			/// deserialization step, while the loop walks the whole chain, first link included.
			/// </summary>
			public void Visit<TSource, TTarget, TPrerequisite>(StateDataConverterMetadata<TSource, TTarget, TPrerequisite> typedMetadata)
				where TPrerequisite : IFactory<TSource, Task<TTarget>>
			{
				StateHandler.ConverterMetadataVisitor converterMetadataVisitor = new StateHandler.ConverterMetadataVisitor(this._prerequisiteRepository, this._backgroundTaskFactory);
				BaseStateDataConverterMetadata[] converterChain = this._converterChain;
				for (int i = 0; i < converterChain.Length; i++)
				{
					BaseStateDataConverterMetadata converterMetadata = converterChain[i];
					converterMetadata.Accept(converterMetadataVisitor);
					// Each Accept sets ValueHolder to a visitor covering all links so far, so
					// after the loop it holds one converter from the first source to the last
					// target. Example: links A→B then B→C give a holder from A to B, then one from
					// A to C.
					converterMetadataVisitor = converterMetadataVisitor.ValueHolder;
				}
				// DeserializeAsync checks this key against the stored data's key before reading.
				Task<TSource> task = this._stateDataSerializer.DeserializeAsync<TSource>(typedMetadata.OriginalKey, this._stateData);
				this.ConvertionResultTask = converterMetadataVisitor.ConvertValue<TSource, TResultState>(task);
			}
		}

		/// <summary>
		/// Starting point of the fold: it holds no converter, so ConvertValue is unsupported here
		/// and Visit only creates the holder for the first link.
		/// </summary>
		private class ConverterMetadataVisitor : IStateDataConverterMetadataVisitor
		{
			protected readonly IPrerequisiteRepository PrerequisiteRepository;

			protected readonly TaskFactory TaskFactory;

			public StateHandler.ConverterMetadataVisitor ValueHolder
			{
				get;
				protected set;
			}

			public ConverterMetadataVisitor(IPrerequisiteRepository prerequisiteRepository, TaskFactory taskFactory)
			{
				this.PrerequisiteRepository = prerequisiteRepository;
				this.TaskFactory = taskFactory;
			}

			public virtual Task<TTarget> ConvertValue<TSource, TTarget>(Task<TSource> sourceValueTask)
			{
				throw new NotSupportedException("Method should be called on convert task value holder");
			}

			public virtual void Visit<TSource, TTarget, TPrerequisite>(StateDataConverterMetadata<TSource, TTarget, TPrerequisite> typedMetadata)
				where TPrerequisite : IFactory<TSource, Task<TTarget>>
			{
				// The converter is requested as soon as its link is visited, so fetching it
				// overlaps with building the rest of the chain and with deserializing the data.
				Task<TPrerequisite> valueAsync = this.PrerequisiteRepository.GetValueAsync<TPrerequisite>(typedMetadata.ConverterPrerequisite);
				this.ValueHolder = new StateHandler.ConverterMetadataVisitor<TSource, TTarget, TPrerequisite>(this.PrerequisiteRepository, this.TaskFactory, valueAsync);
			}
		}

		/// <summary>
		/// Holds a task for a converter from TFrom to TTo, which is either one registered converter
		/// or a composition of several.
		/// </summary>
		private class ConverterMetadataVisitor<TFrom, TTo, TSourcePrerequisite> : StateHandler.ConverterMetadataVisitor
			where TSourcePrerequisite : IFactory<TFrom, Task<TTo>>
		{
			private readonly IPrerequisiteRepository _prerequisiteRepository;

			private readonly Task<TSourcePrerequisite> _convertFuncTask;

			public ConverterMetadataVisitor(IPrerequisiteRepository prerequisiteRepository, TaskFactory taskFactory, Task<TSourcePrerequisite> convertFuncTask) : base(prerequisiteRepository, taskFactory)
			{
				this._prerequisiteRepository = prerequisiteRepository;
				this._convertFuncTask = convertFuncTask;
			}

			private IFactory<TFrom, Task<TTarget>> CreateFactory<TSource, TTarget, TPrerequisite>(Task<TSourcePrerequisite> current, Task<TPrerequisite> continuation)
				where TPrerequisite : IFactory<TSource, Task<TTarget>>
			{
				// Runs the current converter, then feeds its result to the next one. The cast
				// through object is needed because the compiler cannot see that TTo equals
				// TSource, which Visit checks.
				return new DelegateFactory<TFrom, Task<TTarget>>((TFrom from) => current.Result.Create(from).ContinueWith<Task<TTarget>>((Task<TTo> t) => continuation.Result.Create((TSource)(object)t.Result), base.TaskFactory.Scheduler).Unwrap<TTarget>(base.TaskFactory.Scheduler));
			}

			public override Task<TTarget> ConvertValue<TSource, TTarget>(Task<TSource> sourceValueTask)
			{
				// The caller's type arguments must match this holder's range exactly, so
				// ConvertValue<A, C> works only on a holder built from A to C.
				Guard.AreEqual<Type>(typeof(TFrom), typeof(TSource), null);
				Guard.AreEqual<Type>(typeof(TTarget), typeof(TTo), null);
				// Waits for both the source value and the converter before applying it; the cast
				// only restates the checked types, and Unwrap flattens the conversion task.
				return base.TaskFactory.ContinueWhenAll<TSource, TSourcePrerequisite, Task<TTarget>>(sourceValueTask, this._convertFuncTask, (Task<TSource> valueTask, Task<TSourcePrerequisite> converterTask) => ((IFactory<TSource, Task<TTarget>>)(object)converterTask.Result).Create(valueTask.Result)).Unwrap<TTarget>(base.TaskFactory.Scheduler);
			}

			public override void Visit<TSource, TTarget, TPrerequisite>(StateDataConverterMetadata<TSource, TTarget, TPrerequisite> typedMetadata)
			{
				// Links must join: the next converter must accept the type this one produces.
				Guard.AreEqual<Type>(typeof(TTo), typeof(TSource), null);
				Task<TPrerequisite> valueAsync = this._prerequisiteRepository.GetValueAsync<TPrerequisite>(typedMetadata.ConverterPrerequisite);
				// Composition starts only when both converter tasks are done, and the new holder
				// takes the composed factory as its own converter.
				Task<IFactory<TFrom, Task<TTarget>>> task = base.TaskFactory.ContinueWhenAll<TSourcePrerequisite, TPrerequisite, IFactory<TFrom, Task<TTarget>>>(this._convertFuncTask, valueAsync, new Func<Task<TSourcePrerequisite>, Task<TPrerequisite>, IFactory<TFrom, Task<TTarget>>>(this.CreateFactory<TSource, TTarget, TPrerequisite>));
				base.ValueHolder = new StateHandler.ConverterMetadataVisitor<TFrom, TTarget, IFactory<TFrom, Task<TTarget>>>(this._prerequisiteRepository, base.TaskFactory, task);
			}
		}
	}
}
