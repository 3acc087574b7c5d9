/*
 * Passes each added item to a callback on one background thread, in the order added, so the
 * callback never runs concurrently with itself. Dispose stops new additions, and the thread ends
 * after the queued items are consumed.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Common.Logging;
using BrariVan.Synapse.Exceptions;

namespace BrariVan.Synapse.Transport
{
	public sealed class ProducerConsumer<TItem> : IProducerConsumer<TItem>
	{
		private const int MaximalStackSize = 65536;

		private readonly Action<TItem> _consumerCallback;
		private static readonly ILog   Logger = LogManager.GetLogger<ProducerConsumer<TItem>>();

		private readonly BlockingCollection<TItem> _collection = new BlockingCollection<TItem>(new ConcurrentQueue<TItem>());

		public ProducerConsumer(Action<TItem> consumerCallback)
		{
			_consumerCallback = consumerCallback;
			// Being a background thread, it does not keep the process alive; it gets a 64 KiB
			// stack.
			new Thread(ConsumerThread, MaximalStackSize) {IsBackground = true, Name = "ProducerConsumer"}.Start();
		}

		public int ItemsCount => _collection.Count;

		public void AddItem(TItem item)
		{
			if (!_collection.TryAdd(item))
				throw new ObjectDisposedException("Cannot add item to a disposed ProducerConsumer");
		}

		public void Dispose()
		{
			_collection.CompleteAdding();
		}
		
		private void ConsumerThread()
		{
			foreach (var collectionItem in _collection.GetConsumingEnumerable()) 
				SafeCall.Invoke(() => _consumerCallback(collectionItem), exception => Logger.WarnFormat("Exception in the producer-consumer queue", exception));
		}
	}
}
