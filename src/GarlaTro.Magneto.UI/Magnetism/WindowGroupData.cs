/*
 * Holds a group id and its window handles in a data-contract form; the repository builds these
 * from live groups, saves them, and later reads them back to recreate the groups. Handles are
 * stored as 64-bit integers and converted back to IntPtr each time Handles is read.
 */
namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using BrariVan.Common;

    [DataContract(Name = "WindowGroupData")]
    internal sealed class WindowGroupData : IEquatable<WindowGroupData>
    {
        [DataMember(Name = "id", Order = 0)]
        private readonly Guid _id;

        [DataMember(Name = "handles", Order = 1)]
        private readonly long[] _handles;

        public WindowGroupData(Guid id, params IntPtr[] handles)
            : this(id, (IEnumerable<IntPtr>)handles)
        {            
        }

        public WindowGroupData(Guid id, IEnumerable<IntPtr> handles)
        {
            Guard.ArgumentIsNotNull(handles, nameof(handles));

            this._id = id;
            this._handles = Convert(handles);
        }

        public Guid Id => this._id;

        /// <summary>
        /// Each read builds a new IntPtr array, so callers can't alter the stored values through
        /// it.
        /// </summary>
        public IEnumerable<IntPtr> Handles => Convert(this._handles);

        /// <summary>
        /// The hash uses only the id, which stays consistent with Equals because equal objects must
        /// also have equal ids.
        /// </summary>
        public override int GetHashCode()
        {
            return this._id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as WindowGroupData);
        }

        /// <summary>
        /// Handles are compared in order, so the same windows listed in a different order make the
        /// objects unequal.
        /// </summary>
        public bool Equals(WindowGroupData other)
        {
            return other != null &&
                    other._id == this._id &&
                    other._handles.SequenceEqual(this._handles);
        }

        /// <summary>
        /// Enumerates handles twice, first to count them and then to copy them.
        /// </summary>
        private static long[] Convert(IEnumerable<IntPtr> handles)
        {
            var index = 0;
            var collection = new long[handles.Count()];
            foreach (var handle in handles)
            {
                collection[index++] = handle.ToInt64();
            }

            return collection;
        }

        private static IEnumerable<IntPtr> Convert(long[] items)
        {
            var handles = new IntPtr[items.Length];
            for (var index = 0; index < items.Length; index++)
            {
                handles[index] = new IntPtr(items[index]);
            }

            return handles;
        }
    }
}
