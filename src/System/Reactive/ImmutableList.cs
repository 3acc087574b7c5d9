/*
 * Array-backed list where Add and Remove copy into a new array and return a new list, leaving the
 * original list unchanged. A caller holding Data from an earlier list keeps that snapshot. The
 * array-taking constructor keeps the given array itself, not a copy.
 */
using System;

namespace System.Reactive
{
    internal class ImmutableList<T>
    {
        public ImmutableList()
        {
            this.data = new T[0];
        }

        public ImmutableList(T[] data)
        {
            this.data = data;
        }

        public ImmutableList<T> Add(T value)
        {
            var newData = new T[this.data.Length + 1];
            Array.Copy(this.data, newData, this.data.Length);
            newData[this.data.Length] = value;
            return new ImmutableList<T>(newData);
        }

        /// <summary>
        /// Removes only the first match; if none is found the same instance is returned. For [a, b,
        /// c] removing b: index 1, copy a, then copy one element from index 2, giving [a, c].
        /// </summary>
        public ImmutableList<T> Remove(T value)
        {
            var index = this.IndexOf(value);
            if (index < 0)
                return this;

            var newData = new T[this.data.Length - 1];
            Array.Copy(this.data, 0, newData, 0, index);
            Array.Copy(this.data, index + 1, newData, index, this.data.Length - index - 1);
            return new ImmutableList<T>(newData);
        }

        /// <summary>
        /// Calls each stored element's Equals with the value and returns the first matching index,
        /// or -1.
        /// </summary>
        public int IndexOf(T value)
        {
            for (var i = 0; i < this.data.Length; i++)
            {
                if (this.data[i].Equals(value))
                    return i;
            }

            return -1;
        }

        public T[] Data
        {
            get { return this.data; }
        }

        private T[] data;
    }
}
