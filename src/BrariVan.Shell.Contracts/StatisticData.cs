/*
 * Abstract base for named statistics whose identity is the key alone. Equals and GetHashCode
 * ignore Value and IsPersistent, so two readings of the same statistic compare equal. Subclasses
 * define how the value is shown as text and how a newer reading is merged through Update.
 */
using System;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public abstract class StatisticData : IEquatable<StatisticData>
    {
        protected StatisticData(string key, bool isPersistent)
        {
            Guard.ArgumentIsNotNull(key, "key");
            Key = key;
            IsPersistent = isPersistent;
        }

        public string Key { get; private set; }

        public abstract string Value { get; }

        public bool IsPersistent { get; private set; }

        public bool Equals(StatisticData other)
        {
            Guard.ArgumentIsNotNull(other, "other");
            return Key == other.Key;
        }

        public override bool Equals(object obj)
        {
            var other = obj as StatisticData;
            // Null and non-StatisticData objects return false here and never reach the guarded
            // typed overload.
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public abstract void Update(StatisticData newData);
    }
}
