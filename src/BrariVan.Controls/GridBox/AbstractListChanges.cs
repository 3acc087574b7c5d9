namespace BrariVan.Controls.GridBox
{
    using System.Collections.Generic;
    using BrariVan.Common;

    /// <summary>
    /// One batch of list changes; the array may be empty but not null.
    /// </summary>
    internal struct AbstractListChangeEvent<T>
    {
        public readonly AbstractListChangeItem<T>[] Items;

        public AbstractListChangeEvent(params AbstractListChangeItem<T>[] items)
        {
            Guard.ArgumentIsNotNull(items, nameof(items));

            this.Items = items;
        }
    }

    /// <summary>
    /// Fields a change type does not use keep their defaults, e.g. an Insert has OldIndex 0 and
    /// OldValue default(T), so readers must switch on ChangeType first.
    /// </summary>
    internal struct AbstractListChangeItem<T>
    {
        public AbstractListChangeType ChangeType { get; private set; }
        public int OldIndex { get; private set; }
        public int NewIndex { get; private set; }
        public T NewValue { get; private set; }
        public T OldValue { get; private set; }
        public IEnumerable<T> Elements { get; private set; }

        /// <summary>
        /// Initialize carries no index, value or elements.
        /// </summary>
        public static AbstractListChangeItem<T> CreateInitializeEvent()
        {
            return new AbstractListChangeItem<T> { ChangeType = AbstractListChangeType.Initialize };
        }

        public static AbstractListChangeItem<T> CreateInsertEvent(int newIndex, T newValue)
        {
            return new AbstractListChangeItem<T>
            {
                ChangeType = AbstractListChangeType.Insert,
                NewIndex = newIndex,
                NewValue = newValue
            };
        }

        public static AbstractListChangeItem<T> CreateRemoveEvent(int oldIndex, T oldValue)
        {
            return new AbstractListChangeItem<T>
            {
                ChangeType = AbstractListChangeType.Remove,
                OldIndex = oldIndex,
                OldValue = oldValue
            };
        }

        public static AbstractListChangeItem<T> CreateReplaceEvent(int oldIndex, T oldValue, int newIndex, T newValue)
        {
            return new AbstractListChangeItem<T>
            {
                ChangeType = AbstractListChangeType.Replace,
                OldIndex = oldIndex,
                OldValue = oldValue,
                NewIndex = newIndex,
                NewValue = newValue
            };
        }

        public static AbstractListChangeItem<T> CreateMoveEvent(int oldIndex, T oldValue, int newIndex, T newValue)
        {
            return new AbstractListChangeItem<T>
            {
                ChangeType = AbstractListChangeType.Move,
                OldIndex = oldIndex,
                OldValue = oldValue,
                NewIndex = newIndex,
                NewValue = newValue
            };
        }

        /// <summary>
        /// Update puts the same item and index in both slots, e.g. index 3 gives OldIndex =
        /// NewIndex = 3.
        /// </summary>
        public static AbstractListChangeItem<T> CreateUpdateEvent(int index, T item)
        {
            return new AbstractListChangeItem<T>
            {
                ChangeType = AbstractListChangeType.Update,
                NewValue = item,
                NewIndex = index,
                OldValue = item,
                OldIndex = index
            };
        }

        /// <summary>
        /// Reset replaces the whole content with Elements; the index fields stay 0.
        /// </summary>
        public static AbstractListChangeItem<T> CreateResetEvent(IEnumerable<T> elements)
        {
            Guard.ArgumentIsNotNull(elements, nameof(elements));
            return new AbstractListChangeItem<T>
            {
                ChangeType = AbstractListChangeType.Reset,
                Elements = elements
            };
        }
    }
}
