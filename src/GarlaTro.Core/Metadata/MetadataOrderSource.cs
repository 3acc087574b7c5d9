using System;
using System.ComponentModel;
using System.Threading;
using GarlaTro.Contracts.Metadata;
using BrariVan.Common;

namespace GarlaTro.Core.Metadata
{
    /// <summary>
    /// Thread-safe source of increment values of <see cref="MetadataOrder" />. 
    /// This class cannot be inherited.
    /// </summary>
    [ImmutableObject(false)]
    public sealed class MetadataOrderSource
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataOrderSource" /> class.
        /// </summary>
        /// <param name="levelCapacity">
        /// in - Total number of metadata that can be accommodated in the one level.
        /// The order values that are provided by the instance are driven by the capacity.
        /// </param>
        public MetadataOrderSource(Int16 levelCapacity)
        {
            // A zero or negative capacity would divide by zero or give a negative step.
            Guard.ArgumentSatisfies(levelCapacity > 0, "levelCapacity");

            // Example: capacity 4 gives a step of MaxValue/4, so four top-level entries fit before
            // the value passes Int64.MaxValue.
            _step = Int64.MaxValue / levelCapacity;
            _levelCapacity = levelCapacity;
            _order = 0L;
        }
        
        #endregion
        
        #region Internal Constructors

        internal MetadataOrderSource(Int64 step, Int64 order, Int16 levelCapacity)
        {
            _step = step;
            _order = order;
            _levelCapacity = levelCapacity;
        }

        #endregion
        
        #region Public Properties

        /// <summary>
        /// Gets the current <see cref="MetadataOrder" />.
        /// </summary>
        public MetadataOrder Current
        {
            get
            {
                // A compare-exchange of -1 with -1 never changes the field and acts as an atomic
                // 64-bit read, which 32-bit platforms need.
                return new MetadataOrder(Interlocked.CompareExchange(ref _order, -1, -1), _step, _levelCapacity);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns an incremented value.
        /// </summary>
        public MetadataOrder Next()
        {
            // Optimistic loop: recompute from a fresh read until no other thread has changed
            // _order in between.
            Int64 current = _order;
            Int64 next = current + _step;
            while (Interlocked.CompareExchange(ref _order, next, current) != current)
            {
                current = _order;
                next = current + _step;
            }
            // Returns the value this call stored, so concurrent callers each get a distinct order.
            return new MetadataOrder(next, _step, _levelCapacity);
        }
        #endregion

        #region Private Fields
        private readonly Int64 _step;
        private readonly Int16 _levelCapacity;
        private Int64 _order;
        #endregion
    }
}
