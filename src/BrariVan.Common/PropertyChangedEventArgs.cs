using System;

namespace BrariVan.Common
{
    /// <summary>
    ///     Provides data for the <see cref="E:PropertyChanged" /> event.
    /// </summary>
    /// <typeparam name="T">
    ///     The type of the old and new value for the monitored property.
    /// </typeparam>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        #region Fields

        /// <summary>
        /// Both values are captured once; for a reference type T the instance is shared, not
        /// copied, so later mutations of it stay visible.
        /// </summary>
        private readonly T _oldValue;
        private readonly T _newValue;

        #endregion
        
        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="PropertyChangedEventArgs&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="oldValue">
        ///     Old value for the monitored property.
        /// </param>
        /// <param name="newValue">
        ///     New value for the monitored property.
        /// </param>
        public PropertyChangedEventArgs(T oldValue, T newValue)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Gets the new value for the monitored property.
        /// </summary>
        public T NewValue
        {
            get
            {
                return _newValue;
            }
        }

        /// <summary>
        /// Gets the old value for the monitored property.
        /// </summary>
        public T OldValue
        {
            get
            {
                return _oldValue;
            }
        }

        #endregion
    }
}
