namespace BrariVan.Common
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>
    /// Reports the changes of an observed property path; disposing it stops listening.
    /// </summary>
    public interface IPropertyObservable : IObservable<PropertyChange>, IDisposable
    {
        /// <summary>
        /// Reports no change until the returned object is disposed.
        /// </summary>
        IDisposable Suspend();
    }

    /// <summary>
    /// Reports the changes of an observed property path together with the value after the change.
    /// </summary>
    public interface IPropertyObservable<TValue> : IPropertyObservable, IObservable<PropertyChange<TValue>>
    {
    }

    /// <summary>
    /// Listens to a property whose value is itself observable, so that the path can go on from it.
    /// </summary>
    public interface IChangeListener<T> : IPropertyObservable
        where T : INotifyPropertyChanged
    {
        IChangeListener<TProperty> OnChange<TProperty>(Expression<Func<T, TProperty>> propertySelector)
            where TProperty : INotifyPropertyChanged;

        IChangeValueListener<TProperty, TProperty> OnChange<TProperty>(Expression<Func<T, TProperty>> propertySelector, Func<T, TProperty, TProperty> callbackResultSelector)
            where TProperty : INotifyPropertyChanged;

        IPropertyObservable OnValueChange<TProperty>(Expression<Func<T, TProperty>> propertySelector);

        IPropertyObservable<TProperty> OnValueChange<TProperty>(Expression<Func<T, TProperty>> propertySelector, Func<T, TProperty, TProperty> callbackResultSelector);

        IPropertyObservable OnObservableChange<TElement>(Expression<Func<T, IObservable<TElement>>> propertySelector);

        IPropertyObservable OnAnyChanges();
    }

    /// <summary>
    /// A <see cref="IChangeListener{T}"/> that also reports the converted value after each change.
    /// </summary>
    public interface IChangeValueListener<T, TValue> : IChangeListener<T>, IPropertyObservable<TValue>
        where T : INotifyPropertyChanged
    {
    }
}
