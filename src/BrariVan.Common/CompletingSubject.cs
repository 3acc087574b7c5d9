namespace BrariVan.Common
{
    using System;
    using System.Reactive.Subjects;
    using System.Threading;

    /// <summary>
    /// A wrapper around <see cref="ISubject{T}"/>.
    /// It calls end of sequence during disposal.
    /// </summary>
    /// <typeparam name="T">The type of data in sequnce.</typeparam>
    public class CompletingSubject<T> : ISubject<T>, IDisposable
    {
        /// <summary>
        /// Holds an indicator wether the instance is already disposed.
        /// </summary>
        private int _disposed;

        /// <summary>
        /// Notifies the observer that the provider has received a notification of the new data.
        /// </summary>
        /// <param name="value">The current notification information.</param>
        public void OnNext(T value)
        {
            // Once Dispose has run, calls forwarded to the disposed Rx subject throw
            // ObjectDisposedException.
            _subject.OnNext(value);
        }

        /// <summary>
        /// Notifies the observer that the provider has received a notification of some exception.
        /// </summary>
        /// <param name="error">An object that provides some failure information others than a falure of an action.</param>
        public void OnError(Exception error)
        {
            _subject.OnError(error);
        }

        /// <summary>
        /// Notifies the observer that the provider has reached the ended sequence.
        /// </summary>
        public void OnCompleted()
        {
            _subject.OnCompleted();
        }

        /// <summary>
        /// Notifies the provider that an observer is to receive notifications.
        /// </summary>
        /// <param name="observer">The object that is to receive notifications.</param>
        /// <returns>
        /// A reference to an interface that allows observers to stop receiving notifications before the provider has finished sending them. 
        /// </returns>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            // A subscriber that arrives after completion gets the completion at once, because the
            // Rx subject passes its terminal message on to late subscribers.
            return _subject.Subscribe(observer);
        }

        /// <summary>
        /// Performs a complete disposal of the object by calling <see cref="ISubject{T}.OnCompleted"/> and
        /// disposing the subject.
        /// </summary>
        public void Dispose()
        {
            // CompareExchange lets only the first Dispose through. Repeated or concurrent calls
            // return at once.
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
            {
                return;
            }

            // Completion is sent before disposal so that current subscribers see the end of the
            // sequence. If the subject has already completed or failed, Rx ignores this call.
            _subject.OnCompleted();
            _subject.Dispose();
        }

        /// <summary>
        /// Holds the subject.
        /// </summary>
        private readonly Subject<T> _subject = new Subject<T>();
    }
}
