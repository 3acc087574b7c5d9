/*
 * Adds an Rx operator that emits each item at once, then waits a fixed interval before the next.
 */
using System;
using System.Reactive.Linq;

namespace GarlaTro.Magneto.Extensions
{
    internal static class ObservableExtensions
    {
        public static IObservable<T> Pace<T>(this IObservable<T> source, TimeSpan interval)
        {
            return source.Select(i => Observable.Empty<T>().Delay(interval).StartWith(i)).Concat();
        }
    }
}
