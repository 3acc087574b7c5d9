/*
 * Turns INotifyPropertyChanged sources into change notifications, either as listener objects or as
 * Rx observables of property names and values. The listener overloads resolve a property from an
 * expression or a name, then pass the source, a getter and that name to a listener constructor
 * whose first argument is null. The Rx overloads build on GetPropertyChanges, which wraps the
 * PropertyChanged event. GetObservable adds one emission at subscription, so the current value
 * comes out without waiting for a change. Its IObservable-source variants switch to the newest
 * source object.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using BrariVan.Common.Observers;
using System.Reactive.Linq;


namespace BrariVan.Common
{
  public static class NotifyPropertyChangedExtension
  {
    /// <summary>
    /// Emits a single null and completes; merged into change streams so that the selector is also
    /// read once at subscription.
    /// </summary>
    private static readonly IObservable<string> InitChangeEvent = Observable.Return<string>(null);

    public static IPropertyObservable OnValueChange<TProperty, TObservable>(this TObservable observable, Expression<Func<TObservable, TProperty>> propertySelector)
       where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));      
      // The getter given here always returns null, and the selector expression is only used to
      // obtain a name through GetParameterName; it is never invoked.
      return new ChangeListener<INotifyPropertyChanged>(null, observable, (o) => null, propertySelector.GetParameterName<TObservable, TProperty>());      
    }

    public static IPropertyObservable OnValueChange<TObservable>(this TObservable observable, string propertyName)
       where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      Guard.ArgumentIsNotNull(propertyName, nameof(propertyName));
      return new ChangeListener<INotifyPropertyChanged>(null, observable, (o) => null, propertyName);
    }

    public static IPropertyObservable<TProperty> OnValueChange<TProperty, TObservable>(this TObservable observable, Expression<Func<TObservable, TProperty>> propertySelector, Func<TProperty, TProperty> callbackValueConverter)
      where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      var accessor = ChangeListener<TObservable>.GetAccessor(propertySelector);
      // The getter ignores its argument and reads from the captured observable, and the converter
      // drops the source object and transforms only the value.
      return new ChangeValueListener<TObservable, INotifyPropertyChanged, TProperty>(null, observable, (_) => ((Func<TObservable, TProperty>)accessor.Getter)(observable), (obj, val) => callbackValueConverter(val), accessor.Name);
    }

    public static IPropertyObservable<TProperty> OnValueChange<TProperty, TObservable>(this TObservable observable, string propertyName, Func<TObservable, TProperty> propertySelector, Func<TProperty, TProperty> callbackValueConverter)
      where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      Guard.ArgumentIsNotNull(propertyName, nameof(propertyName));
      Guard.ArgumentIsNotNull(propertySelector, nameof(propertySelector));
      Guard.ArgumentIsNotNull(callbackValueConverter, nameof(callbackValueConverter));
      // Unlike the expression overload above, every argument is null-checked, and the caller
      // supplies the getter directly.
      return new ChangeValueListener<TObservable, INotifyPropertyChanged, TProperty>(null, observable, (_) => propertySelector(observable), (obj, val) => callbackValueConverter(val), propertyName);
    }

    public static IPropertyObservable OnObservableChange<TElement, TObservable>(this TObservable observable, Expression<Func<TObservable, IObservable<TElement>>> propertySelector)
      where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      var accessor = ChangeListener<TObservable>.GetAccessor(propertySelector);
      // Getter is cast to a function returning the observable property, so the listener can reach
      // the inner stream by name.
      return new ObservableNotificationListener<TObservable, TElement>(null, observable, (Func<TObservable, IObservable<TElement>>)accessor.Getter, accessor.Name);
    }

    public static IPropertyObservable OnAnyChanges<TObservable>(this TObservable observable)
       where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));      
      // Passes null in place of a property name, unlike every other listener overload in this
      // class.
      return new ChangeListener<INotifyPropertyChanged>(null, observable, (o) => null, null);
    }

    public static IChangeListener<TProperty> OnChange<TProperty, TObservable>(this TObservable observable, Expression<Func<TObservable, TProperty>> propertySelector)
          where TProperty : INotifyPropertyChanged
          where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      var accessor = ChangeListener<TObservable>.GetAccessor(propertySelector);
      // This getter casts its argument back to TObservable and reads from it, whereas the value
      // overloads ignore their argument and read from the captured source.
      return new ChangeListener<TProperty>(null, observable, (o) => ((Func<TObservable, TProperty>)accessor.Getter)((TObservable)o), accessor.Name);
    }

    public static IChangeValueListener<TProperty, TProperty> OnChange<TProperty, TObservable>(this TObservable observable, Expression<Func<TObservable, TProperty>> propertySelector, Func<TProperty, TProperty> callbackValueConverter)
          where TProperty : INotifyPropertyChanged
          where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      var accessor = ChangeListener<TObservable>.GetAccessor(propertySelector);
      return new ChangeValueListener<TObservable, TProperty, TProperty>(null, observable, (o) => ((Func<TObservable, TProperty>)accessor.Getter)((TObservable)o), (obj, val) => callbackValueConverter(val), accessor.Name);
    }

    public static IDisposable MapTo<TParent, TProperty>(this TParent parent, Expression<Func<TParent, TProperty>> propertySelector, Action<TProperty> setter)
      where TParent : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(parent, nameof(parent));
      Guard.ArgumentIsNotNull(propertySelector, nameof(propertySelector));
      var valueGetter = (Func<TParent, TProperty>)ChangeListener<TParent>.GetAccessor(propertySelector).Getter;
      // The setter runs once immediately with the current value, then again on each notification;
      // the notification's payload is ignored and the value is re-read from the parent.
      setter(valueGetter(parent));
      return parent.OnValueChange(propertySelector).Subscribe(e => setter(valueGetter(parent)));
    }

    public static IObservable<string> GetPropertyChanges(this INotifyPropertyChanged observable)
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      // No handler is attached until the sequence is subscribed to, and each event forwards only
      // the property name.
      return Observable.FromEvent<PropertyChangedEventHandler, string>(
          onNext =>
              new PropertyChangedEventHandler(
                  (o, e) => onNext(e.PropertyName)),
          h => observable.PropertyChanged += h,
          h => observable.PropertyChanged -= h);
    }

    public static IObservable<string> GetPropertyChanges(this INotifyPropertyChanged observable, string propertyName)
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      Guard.ArgumentIsNotNull(propertyName, nameof(propertyName));
      return Observable.FromEvent<PropertyChangedEventHandler, string>(
          onNext =>
              new PropertyChangedEventHandler(
                  (o, e) => onNext(e.PropertyName)),
          h => observable.PropertyChanged += h,
          h => observable.PropertyChanged -= h).Where(name => string.IsNullOrEmpty(name) || propertyName == name);
    }

    public static IObservable<TProperty> GetObservable<TObservable, TProperty>(this TObservable observable, string propertyName, Func<TObservable, TProperty> propertySelector)
          where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      Guard.ArgumentIsNotNull(propertyName, nameof(propertyName));
      Guard.ArgumentIsNotNull(propertySelector, nameof(propertySelector));
      // Each matching change, plus the single null from InitChangeEvent, becomes a fresh read
      // through the selector, so subscribers see the current value and then the value after each
      // change; repeated equal values are not filtered out.
      return observable.GetPropertyChanges(propertyName).Merge(InitChangeEvent).Select(_ => propertySelector(observable));
    }

    public static IObservable<TProperty> GetObservable<TObservable, TProperty>(this IObservable<TObservable> observable, string propertyName, Func<TObservable, TProperty> propertySelector)
          where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      Guard.ArgumentIsNotNull(propertyName, nameof(propertyName));
      Guard.ArgumentIsNotNull(propertySelector, nameof(propertySelector));
      // Switch drops the previous source's stream whenever the outer sequence yields a new source;
      // a null source maps to an empty stream, so nothing is emitted until a non-null source
      // arrives.
      return observable.Select(x => x != null ? x.GetObservable(propertyName, propertySelector) : Observable.Empty<TProperty>()).Switch();
    }

    public static IObservable<TProperty> GetObservable<TObservable, TProperty>(this TObservable observable, Expression<Func<TObservable, TProperty>> propertySelector)
          where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));
      Guard.ArgumentIsNotNull(propertySelector, nameof(propertySelector));

      var accessor = ChangeListener<TObservable>.GetAccessor(propertySelector);
      // Delegates to the name-based overload with the name and getter taken from GetAccessor.
      return observable.GetObservable(accessor.Name, (Func<TObservable, TProperty>)accessor.Getter);
    }

    public static IObservable<TProperty> GetObservable<TObservable, TProperty>(this IObservable<TObservable> observable, Expression<Func<TObservable, TProperty>> propertySelector)
          where TObservable : INotifyPropertyChanged
    {
      Guard.ArgumentIsNotNull(observable, nameof(observable));      
      Guard.ArgumentIsNotNull(propertySelector, nameof(propertySelector));
      // Switches like the name-based variant, resolving the expression again for each new source.
      return observable.Select(x => x != null ? x.GetObservable(propertySelector) : Observable.Empty<TProperty>()).Switch();
    }
  }
}
