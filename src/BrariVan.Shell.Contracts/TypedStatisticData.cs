/*
 * Generic statistic that holds a non-null typed value, shows it as text with ToString and merges
 * newer readings of the same T, replacing the value unless a subclass overrides the merge.
 */
using System;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public class TypedStatisticData<T> : StatisticData
    {
        public TypedStatisticData(string key, T value, bool isPersistent) : base(key, isPersistent)
        {
            Guard.ArgumentIsNotNull(value, "value");
            TypedValue = value;
        }

        public override string Value
        {
            get
            {
                return TypedValue.ToString();
            }
        }

        public T TypedValue { get; protected set; }

        public override void Update(StatisticData newData)
        {
            Guard.ArgumentIsNotNull(newData, "newData");
            // Any TypedStatisticData<T> with the same T is accepted, so a plain
            // TypedStatisticData<int> can update a NumberStatisticData. Data with a different T,
            // such as bool data given to an int statistic, raises ArgumentException.
            var data = newData as TypedStatisticData<T>;
            if (data == null)
            {
                throw new ArgumentException(string.Format("Statistic data with type {0} cannot be updated with data with type {1}",
                    GetType(), newData.GetType()));
            }

            Update(data);
        }

        /// <summary>
        /// The default merge replaces the value; the Bool and Number subclasses override it to
        /// accumulate instead.
        /// </summary>
        protected virtual void Update(TypedStatisticData<T> data)
        {
            TypedValue = data.TypedValue;
        }
    }
}
