/*
 * Base for view models that raise PropertyChanged only when a property's stored value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;


namespace  GarlaTro.Magneto.ViewModel
{
    internal abstract class BaseViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetValue<T>(ref T field, T newValue, string propertyName)
        {
            // Uses the type's default equality, so an equal value leaves the field alone, raises
            // nothing and returns false.
            if(EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;

            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed on another thread after the check
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
