/*
 * Collects state-converter metadata into a graph from original state key to target state key, and
 * answers requests for the shortest chain of converters between two keys. The base handler passes
 * each metadata item to HandleMetadata, which adds an edge to the shared concurrent dictionary.
 * FindConverterChainAsync reads that dictionary while it may still be filling, so it sees whatever
 * edges exist at the moment it is called. The search is breadth-first, and the chain is rebuilt by
 * walking parent links back to the start.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

using JetBrains.Annotations;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.UI.Contracts.StateSerialization;

using BrariVan.Common;
using BrariVan.Common.Extensions;

namespace GarlaTro.UI.StateSerialization
{
	internal sealed class StateConverterRepository : BaseMetadataHandler<BaseStateDataConverterMetadata>, IStateConverterRepository
	{
		/// <summary>
		/// Outer key is a converter's original state, inner key its target state. Each value is the
		/// converter for that single step.
		/// </summary>
		private readonly ConcurrentDictionary<
			StateKey, 
			ConcurrentDictionary<StateKey, BaseStateDataConverterMetadata>>
				_sourceToTargetMapping = new ConcurrentDictionary<StateKey, 
					ConcurrentDictionary<StateKey, BaseStateDataConverterMetadata>>();

		public StateConverterRepository([NotNull] IObservable<BaseMetadata> metadataObservable,
			[NotNull] IExceptionHandlingStrategy exceptionHandlingStrategy,
			[NotNull]TaskFactory taskFactory)
			: base(metadataObservable, exceptionHandlingStrategy, taskFactory)
		{
			// Runs after the base constructor so that incoming metadata can already reach
			// HandleMetadata and this dictionary.
			Subscribe();
		}

		public Task<Container<BaseStateDataConverterMetadata[]>> FindConverterChainAsync(StateKey originalKey, StateKey targetKey)
		{
			// Equal keys are rejected, since an empty chain would not be a conversion.
			Guard.ArgumentSatisfies(!Equals(originalKey, targetKey), 
				"originalKey", "Source and original state keys should be different");

			Queue<StateKeyParent> processingQueue = new Queue<StateKeyParent>();
			processingQueue.Enqueue(new StateKeyParent(originalKey, null, null, 0));

			HashSet<StateKey> alreadyProcessed = new HashSet<StateKey>();

			while (processingQueue.Count > 0)
			{
				StateKeyParent currentItem = processingQueue.Dequeue();

				ConcurrentDictionary<StateKey, BaseStateDataConverterMetadata> currentMetadataValues;

				// Let's avoid BFS cycling
				if (alreadyProcessed.Add(currentItem.Value)
				    // Let's find if any key maps to the current key
				    && _sourceToTargetMapping.TryGetValue(currentItem.Value, out currentMetadataValues))
				{
					// If so, enqueue all available chains starting from the target of the current key 
					// in order to investigate them later breadth-first
					
					foreach (StateKey nextStateKey in currentMetadataValues.Keys)
					{
						StateKeyParent nextQueueItem = new StateKeyParent(nextStateKey, currentItem, 
							currentMetadataValues[nextStateKey], currentItem.Distance + 1);

						// The target is tested when a node is generated, not when it is dequeued.
						// Because the search is breadth-first, the first match has the fewest
						// steps.
						if (Equals(targetKey, nextStateKey))
						{
							return new Container<BaseStateDataConverterMetadata[]>(BuildConverterChain(nextQueueItem)).FromValue();
						}

						processingQueue.Enqueue(nextQueueItem);
					}
				}
			}

			// When nothing found return an empty container
			return default(Container<BaseStateDataConverterMetadata[]>).FromValue();
		}

		protected override Task HandleMetadata(BaseStateDataConverterMetadata metadata)
		{
			// TryAdd keeps the first converter registered for a given original/target pair and
			// ignores any later duplicates.
			_sourceToTargetMapping.GetOrAdd(
				metadata.OriginalStateKey, 
				key => new ConcurrentDictionary<StateKey, BaseStateDataConverterMetadata>())
				.TryAdd(metadata.TargetStateKey, metadata);

			return ThreadingExtensions.TrueTask;
		}

		protected override void HandleCompleted()
		{
		}

		/// <summary>
		/// Fills the array from its end to its start by following parent links, so index 0 holds
		/// the converter that leaves the original key. For the path A→B→C, node C has distance 2
		/// and fills [1] with B→C. Node B has distance 1 and fills [0] with A→B. The root has
		/// distance 0 and stops the loop.
		/// </summary>
		private BaseStateDataConverterMetadata[] BuildConverterChain(StateKeyParent converterChain)
		{
			BaseStateDataConverterMetadata[] result = new BaseStateDataConverterMetadata[converterChain.Distance];

			while (converterChain.Distance > 0)
			{
				result[converterChain.Distance - 1] = converterChain.ConverterFromParent;
				converterChain = converterChain.Parent;
			}

			return result;
		}

		/// <summary>
		/// A breadth-first search node: a key, the node it was reached from, the converter used for
		/// that step, and its step count. The root has a null parent, a null converter and distance
		/// 0.
		/// </summary>
		private class StateKeyParent
		{
			private readonly StateKey _value;
			private readonly StateKeyParent _parent;
			private readonly BaseStateDataConverterMetadata _converterFromParent;
			private readonly int _distance;

			public StateKeyParent(StateKey value, 
				StateKeyParent parent, 
				BaseStateDataConverterMetadata converterFromParent,
				int distance)
			{
				_value = value;
				_parent = parent;
				_converterFromParent = converterFromParent;
				_distance = distance;
			}

			public StateKeyParent Parent
			{
				get { return _parent; }
			}

			public StateKey Value
			{
				get { return _value; }
			}

			public BaseStateDataConverterMetadata ConverterFromParent
			{
				get { return _converterFromParent; }
			}

			public int Distance
			{
				get { return _distance; }
			}
		}
	}
}
