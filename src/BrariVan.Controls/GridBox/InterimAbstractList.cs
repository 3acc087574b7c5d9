/*
 * Wraps a Subject so one object can both receive change events as an observer and be subscribed
 * to. Every call is forwarded to that subject, including errors, completion and disposal.
 */
using System;
using System.Reactive.Subjects;

namespace BrariVan.Controls.GridBox
{
	internal class InterimAbstractList<T> : IAbstractList<T>
	{
		private readonly Subject<AbstractListChangeEvent<T>> _subject = new Subject<AbstractListChangeEvent<T>>();

		public void OnNext(AbstractListChangeEvent<T> value)
		{
			_subject.OnNext(value);
		}

		public void OnError(Exception error)
		{
			_subject.OnError(error);
		}

		public void OnCompleted()
		{
			_subject.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<AbstractListChangeEvent<T>> observer)
		{
			return _subject.Subscribe(observer);
		}

		public void Dispose()
		{
			_subject.Dispose();
		}
	}
}
