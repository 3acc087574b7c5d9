/*
 * Builds typed child listeners fluently, each one hooked to the object this listener currently
 * points at, which is Getter applied to Target. Each child gets a getter that reads the selected
 * property from whatever object later owns it, returning null or default for a null owner.
 * Selector delegates come from the shared accessor cache, keyed by T, the property type and the
 * expression's parameter name, and are cast back to their typed form before use.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace BrariVan.Common.Observers
{
    internal class ChangeListener<T> : BaseChangeListener, IChangeListener<T>
        where T : INotifyPropertyChanged
    {
        public ChangeListener(BaseChangeListener parent, INotifyPropertyChanged parentObjectValue, Func<INotifyPropertyChanged, object> getter, string propertyName)
            : base(parent, parentObjectValue, getter, propertyName)
        {
        }

        /// <summary>
        /// Compile is passed as a method group, so the expression is compiled only when the cache
        /// lacks this key.
        /// </summary>
        public static Accessor GetAccessor<TProperty>(Expression<Func<T, TProperty>> propertySelector)
        {
            return AccessorCache.GetAccessor(propertySelector, propertySelector.Compile, typeof(T), typeof(TProperty));
        }

        public IChangeListener<TProperty> OnChange<TProperty>(Expression<Func<T, TProperty>> propertySelector)
            where TProperty : INotifyPropertyChanged
        {
            var accessor = GetAccessor(propertySelector);
            // The child watches the selected property by the accessor's name and reads it through
            // the cached delegate cast back to Func<T, TProperty>.
            return new ChangeListener<TProperty>(this, (INotifyPropertyChanged)Getter(Target), o => GetPropertyValue(o, (Func<T, TProperty>)accessor.Getter), accessor.Name);
        }

        public IPropertyObservable OnValueChange<TProperty>(Expression<Func<T, TProperty>> propertySelector)
        {
            // The getter always returns null, so this child has no value for children of its own
            // and only signals when the named property changes.
            return new ChangeListener<INotifyPropertyChanged>(this, (INotifyPropertyChanged)Getter(Target), o => null, propertySelector.GetParameterName());
        }

        public IPropertyObservable<TProperty> OnValueChange<TProperty>(Expression<Func<T, TProperty>> propertySelector, Func<T, TProperty, TProperty> callbackResultSelector)
        {
            var accessor = GetAccessor(propertySelector);
            // A null owner yields default(TProperty) instead of invoking the selector.
            return new ChangeValueListener<T, INotifyPropertyChanged, TProperty>(this, (INotifyPropertyChanged)Getter(Target), o => o != null ? ((Func<T, TProperty>)accessor.Getter).Invoke((T)o) : default(TProperty), (obj, value) => callbackResultSelector(obj, value), accessor.Name);
        }

        public IPropertyObservable OnObservableChange<TElement>(Expression<Func<T, IObservable<TElement>>> propertySelector)
        {
            // The cache key uses IObservable<TElement> as the property type, so it does not
            // collide with other selectors of the same name.
            var accessor = AccessorCache.GetAccessor(propertySelector, propertySelector.Compile, typeof(T), typeof(IObservable<TElement>));
            return new ObservableNotificationListener<T, TElement>(this, (INotifyPropertyChanged)Getter(Target), o => GetObservableValue(o, (Func<T, IObservable<TElement>>)accessor.Getter), accessor.Name);
        }

        public IChangeValueListener<TProperty, TProperty> OnChange<TProperty>(Expression<Func<T, TProperty>> propertySelector, Func<T, TProperty, TProperty> callbackResultSelector)
            where TProperty : INotifyPropertyChanged
        {
            var accessor = GetAccessor(propertySelector);
            return new ChangeValueListener<T, TProperty, TProperty>(this, (INotifyPropertyChanged)Getter(Target), o => GetPropertyValue(o, (Func<T, TProperty>)accessor.Getter), callbackResultSelector, accessor.Name);
        }

        public IPropertyObservable OnAnyChanges()
        {
            // A null property name makes the child react to every property change of the watched
            // object.
            return new ChangeListener<INotifyPropertyChanged>(this, (INotifyPropertyChanged)Getter(Target), o => null, null);
        }

        private static INotifyPropertyChanged GetPropertyValue<TProperty>(INotifyPropertyChanged target, Func<T, TProperty> accessor)
            where TProperty : INotifyPropertyChanged
        {
            // A null owner short-circuits to null, which lets a child keep working while an
            // intermediate object in the chain is missing.
            return target != null ? accessor((T)target) : null;
        }

        private IObservable<TElement> GetObservableValue<TElement>(INotifyPropertyChanged target, Func<T, IObservable<TElement>> accessor)
        {
            return target != null ? accessor((T)target) : null;
        }
    }
}
