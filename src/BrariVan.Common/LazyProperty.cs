/*
 * Holds a value produced on first read by a factory, unless an assigned value replaces it.
 */
using System;
using System.Threading;

namespace BrariVan.Common
{
  public class LazyProperty<T>
  {
    private readonly Lazy<T> _lazyValue;

    private T _value;

    private bool _initialized;

    public LazyProperty(Func<T> valueFactory)
    {
      Guard.ArgumentIsNotNull(valueFactory, nameof(valueFactory));
      _lazyValue = new Lazy<T>(valueFactory);
    }

    public LazyProperty(Func<T> valueFactory, LazyThreadSafetyMode mode)
    {
      _lazyValue = new Lazy<T>(valueFactory, mode);
    }

    public T Value
    {
      get 
      { 
        // Once set, the factory is skipped, so a value assigned before any read means the factory
        // never runs; otherwise it runs once and its result is cached.
        return _initialized ? _value : _lazyValue.Value;
      }

      set 
      {
        lock(_lazyValue)
        {
          _value = value;
          _initialized = true;
        }
      }
    }
  }
}
