using System;
using System.Collections;
using System.ComponentModel;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Controls.GridBox.Evaluators;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Represents a description about how the collection should be sorted.
    /// </summary>
    public sealed class GridBoxSortDescription : IComparer, IGridBoxSortDescription
    {
        /// <summary>
        /// This is null only for instances made by the constructor that takes no evaluator.
        /// IComparer.Compare checks for that case.
        /// </summary>
        private readonly IValueEvaluator _valueEvaluator;

        internal GridBoxSortDescription(SortDescription sortDescription, SortingMode sortingMode, IValueEvaluator valueEvaluator, string columnKey, ListSortDirection? defaultSortDirection, int? defaultSortOrder)
        {
            Guard.ArgumentIsNotNull(valueEvaluator, nameof(valueEvaluator));

            _valueEvaluator = valueEvaluator;
            ColumnKey = columnKey;
            DefaultSortDirection = defaultSortDirection;
            DefaultSortOrder = defaultSortOrder;
            SortDescription = sortDescription;
            SortingMode = sortingMode;
        }

        /// <summary>
        /// This carries key, direction and defaults only. SortingMode is forced to Manual, and with
        /// no evaluator Compare treats every pair of rows as equal.
        /// </summary>
        internal GridBoxSortDescription(SortDescription sortDescription, string columnKey, ListSortDirection? defaultSortDirection, int? defaultSortOrder)
        {
            ColumnKey = columnKey;
            SortDescription = sortDescription;
            SortingMode = SortingMode.Manual;
            DefaultSortDirection = defaultSortDirection;
            DefaultSortOrder = defaultSortOrder;
        }

        /// <summary>
        /// Gets the column key.
        /// </summary>
        public string ColumnKey { get; private set; }

        /// <summary>
        /// Gets or sets default sort direction which will be set to <see cref="GridBoxPagedDataSourceSettings"/>
        /// if <see cref="SortingMode"/> is set to <see cref="SortingMode.Manual"/>, you did not set default sorting 
        /// in <see cref="GridBoxPagedDataSourceSettings"/> and the column was added to the 
        /// <see cref="GridBoxPagedDataSourceSettings"/>.
        /// </summary>
        public ListSortDirection? DefaultSortDirection { get; set; }

        /// <summary>
        /// Gets the column default sort order.
        /// </summary>
        public int? DefaultSortOrder { get; set; }

        /// <summary>
        /// Gets description of how the collection should be sorted.
        /// </summary>
        public SortDescription SortDescription { get; private set; }

        /// <summary>
        /// Gets the sorting mode.
        /// </summary>
        internal SortingMode SortingMode { get; private set; }

        internal IValueEvaluator ValueEvaluator => _valueEvaluator;

        /// <summary>
        /// Check if two instances of <see cref="GridBoxSortDescription"/> are equal.
        /// </summary>
        /// <param name="left">First instance.</param>
        /// <param name="right">Second instance.</param>
        /// <returns>Return true if the instances are equal.</returns>
        public static bool operator ==(GridBoxSortDescription left, GridBoxSortDescription right)
        {
            // The static object.Equals returns true for two nulls and false for one null before it
            // calls the override, so neither operator throws on null.
            return Equals(left, right);
        }

        /// <summary>
        /// Check if two instances of <see cref="GridBoxSortDescription"/> are not equal.
        /// </summary>
        /// <param name="left">First instance.</param>
        /// <param name="right">Second instance.</param>
        /// <returns>Return true if the instances are not equal.</returns>
        public static bool operator !=(GridBoxSortDescription left, GridBoxSortDescription right)
        {
            return !Equals(left, right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((GridBoxSortDescription)obj);
        }

        /// <summary>
        /// DefaultSortOrder is left out of the hash although Equals compares it. That still keeps
        /// the contract, since equal instances agree on every hashed field.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return HashCodeHelper.GetHashCode(ColumnKey, SortDescription, SortingMode, DefaultSortDirection);
            }
        }

        int IComparer.Compare(object x, object y)
        {
            // Every pair of rows compares as equal, which leaves their order to the sort
            // algorithm. The trace line is written on every comparison, not once.
            if (ValueEvaluator is null)
            {
                System.Diagnostics.Trace.WriteLine($"Column {ColumnKey} could not be used for sorting");
                return 0;
            }

            // Strings compare in the invariant culture and null sorts before any value. Values
            // that are not IComparable throw ArgumentException.
            var evaluation = Comparer.DefaultInvariant.Compare(ValueEvaluator.Evaluate(x), ValueEvaluator.Evaluate(y));

            // Descending flips the sign. Comparing 3 with 7 gives a negative result ascending and
            // a positive one descending, so nulls end up last.
            return SortDescription.Direction == ListSortDirection.Ascending ? evaluation : -evaluation;
        }

        private bool Equals(GridBoxSortDescription other)
        {
            // ValueEvaluator takes no part in equality, so descriptions that differ only in their
            // evaluator are equal.
            return string.Equals(ColumnKey, other.ColumnKey) &&
                   Nullable.Equals(DefaultSortDirection, other.DefaultSortDirection) &&
                   Nullable.Equals(DefaultSortOrder, other.DefaultSortOrder) &&
                   SortDescription.Equals(other.SortDescription) &&
                   SortingMode == other.SortingMode;
        }
    }
}
