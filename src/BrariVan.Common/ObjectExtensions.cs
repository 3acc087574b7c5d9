/*
 * Eval applies a function to a possibly null source and returns a fallback when the source is
 * null; AddToCollection adds an item to a collection after null checks on both.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Common
{
  public static class ObjectExtensions
  {
    public static TResult Eval<TSource, TResult>(this TSource source, Func<TSource, TResult> function)
    {
      Guard.ArgumentIsNotNull(function, nameof(function));
      return Eval(source, function, default(TResult));
    }

    public static TResult Eval<TSource, TResult>(this TSource source, Func<TSource, TResult> function, TResult defaultValue)
    {
      Guard.ArgumentIsNotNull(function, nameof(function));
      // A non-nullable value-type source never compares equal to null, so the function always runs
      // for it.
      return source != null ? function(source) : defaultValue;
    }

    public static void AddToCollection<T>(this T item, ICollection<T> collection)
    {
      Guard.ArgumentIsNotNull(item, nameof(item));
      Guard.ArgumentIsNotNull(collection, nameof(collection));
      collection.Add(item);
    }
  }
}
