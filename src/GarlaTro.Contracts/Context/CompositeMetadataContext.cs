/*
 * Groups an ordered list of metadata contexts into one immutable context and walks it for
 * visitors. Accept calls the visitor's VisitEnter first. Only if that returns true does it visit
 * each child in order and then call VisitLeave, so a visitor can skip a whole subtree. Append and
 * Prepend never change the instance. They return a new composite over a combined array, or this
 * same instance when nothing is added. Equality compares the items in order, while the hash is
 * only the item count.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using BrariVan.Common;
using BrariVan.Common.Helpers;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Represents a composite metadata context that groups a number of other contexts into one.
    /// </summary>
    [Serializable, DataContract(Name = "CompositeMetadataContext"), ImmutableObject(true)]
    public sealed class CompositeMetadataContext : BaseMetadataContext
    {
        #region Constants and Fields

        /// <summary>
        /// Each constructor fills a freshly built array, so later changes to the caller's sequence
        /// don't reach this context.
        /// </summary>
        [DataMember(Name = "items", IsRequired = true)]
        private readonly BaseMetadataContext[] _items;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeMetadataContext"/>
        /// </summary>
        /// <param name="items"> The contexts. </param>
        public CompositeMetadataContext(params BaseMetadataContext[] items) : this((IEnumerable<BaseMetadataContext>)items)
        {
        }

        public CompositeMetadataContext(IEnumerable<BaseMetadataContext> items)
        {
            Guard.ArgumentIsNotNull(items, "items");

            _items = items.ToArray();
        }

        private CompositeMetadataContext(ICollection items)
        {
            _items = new BaseMetadataContext[items.Count];
            items.CopyTo(_items, 0);
        }

        /// <summary>
        /// Lays items1 first and items2 right after it; for example, counts 2 and 3 give a 5-slot
        /// array with items2 starting at index 2.
        /// </summary>
        private CompositeMetadataContext(ICollection items1, ICollection items2)
        {
            _items = new BaseMetadataContext[items1.Count + items2.Count];
            items1.CopyTo(_items, 0);
            items2.CopyTo(_items, items1.Count);
        }

        #endregion

        #region Public Properties

        public IEnumerable<BaseMetadataContext> Items
        {
            get { return _items; }
        }

        public bool IsEmpty
        {
            get { return _items.Length == 0; }
        }

        #endregion

        #region Public Methods

        public override void Accept(IMetadataContextVisitor visitor)
        {
            // When VisitEnter returns false, neither the children nor VisitLeave are visited, so
            // enter and leave calls always come in pairs.
            if (visitor.VisitEnter(this))
            {
                for (int i = 0; i < _items.Length; ++i)
                {
                    _items[i].Accept(visitor);
                }

                visitor.VisitLeave(this);
            }
        }

        public CompositeMetadataContext Append(CompositeMetadataContext other)
        {
            Guard.ArgumentIsNotNull(other, "other");

            // The cast routes to the private ICollection overload, which copies the other array
            // directly.
            return Append((ICollection)other._items);
        }

        public CompositeMetadataContext Append(IEnumerable<BaseMetadataContext> items)
        {
            Guard.ArgumentIsNotNull(items, "items");

            // Arrays and lists implement ICollection, so they take the copy path with its
            // empty-input shortcut; any other sequence is materialized with ToArray below.
            var enumerable = items as ICollection;

            if (enumerable != null)
            {
                return Append(enumerable);
            }

            // When this composite is empty the result holds only the new items. An empty lazy
            // sequence here still yields a new, empty composite rather than this instance.
            if (_items.Length == 0)
            {
                return new CompositeMetadataContext(items);
            }

            return new CompositeMetadataContext(_items, items.ToArray());
        }

        public CompositeMetadataContext Prepend(params BaseMetadataContext[] items)
        {
            Guard.ArgumentIsNotNull(items, "items");

            return Prepend((IEnumerable<BaseMetadataContext>)items);
        }

        public CompositeMetadataContext Prepend(IEnumerable<BaseMetadataContext> items)
        {
            Guard.ArgumentIsNotNull(items, "items");

            var enumerable = items as ICollection;

            if (enumerable != null)
            {
                return Prepend(enumerable);
            }

            if (_items.Length == 0)
            {
                return new CompositeMetadataContext(items);
            }

            // New items go in front of the existing ones, so a visitor sees them first.
            return new CompositeMetadataContext(items.ToArray(), _items);
        }

        #endregion

        #region Method

        /// <summary>
        /// Equalses the core.
        /// </summary>
        /// <param name="other"> The other. </param>
        /// <returns> </returns>
        protected override bool EqualsCore(BaseMetadataContext other)
        {
            var context = (CompositeMetadataContext)other;
            // Order matters: the same items in a different order are not equal.
            return this._items.SequenceEqual(context._items);
        }

        /// <summary>
        /// Gets the hash code core.
        /// </summary>
        /// <returns> </returns>
        protected override int GetHashCodeCore()
        {
            // Equal composites have the same length and so always hash alike, while all composites
            // of the same size share a hash.
            return this._items.Length;
        }

        private CompositeMetadataContext Append(ICollection contexts)
        {
            // Adding nothing returns the instance the method was called on, not a copy.
            if (contexts.Count == 0)
            {
                return this;
            }

            if (_items.Length == 0)
            {
                return new CompositeMetadataContext(contexts);
            }

            return new CompositeMetadataContext(_items, contexts);
        }

        private CompositeMetadataContext Prepend(ICollection contexts)
        {
            if (contexts.Count == 0)
            {
                return this;
            }

            if (_items.Length == 0)
            {
                return new CompositeMetadataContext(contexts);
            }

            return new CompositeMetadataContext(contexts, _items);
        }

        #endregion
    }
}
