using System;
using System.ComponentModel;

namespace BrariVan.Common
{
    /// <summary>
    /// Provides an availability without availability change notifications,
    /// for which the <see cref="IAvailability.Available"/> property does not change. 
    /// This class can not be inherited.
    /// </summary>
    public sealed class DummyAvailability : IAvailability, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Fixed at construction; the setter below ignores writes, so the value never changes.
        /// </summary>
        private readonly Boolean _available;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DummyAvailability" /> class.
        /// </summary>
        /// <param name="available"></param>
        public DummyAvailability(Boolean available)
        {
            _available = available;
        }

        #endregion

        #region IAvailability Members

        /// <summary>
        /// Occurs when a property value changes. It is never raised.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions are discarded; no handler is stored, so PropertyChanged is never
            // raised and unsubscribing is a no-op.
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dependent resource is available.
        /// </summary>
        public Boolean Available
        {
            get
            {
                return _available;
            }
            // Writes are silently ignored and do not throw, so a caller that sets Available reads
            // back the constructor value.
            set
            {
                // Note: "available" is an immutable property
            }
        }

        #endregion
    }
}
