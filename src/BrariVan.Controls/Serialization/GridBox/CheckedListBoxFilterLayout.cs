/*
 * Holds the texts of the checked items of a checked-list filter and moves them to and from a
 * protocol stream. It writes them as one struct that carries a version and a count, followed by
 * one child struct per item. Read must see the fields in the order Write produces them, because
 * the count decides how many item structs it reads.
 */
using System;
using System.Collections.Generic;
using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization.GridBox
{
    /// <summary>
    /// Configuration layout for <see cref="GridBox.CheckedListBoxFilter"/>.
    /// </summary>
    internal class CheckedListBoxFilterLayout : ISerializableLayout
    {
        private const string CheckedListBoxFilterKey = "CheckedListBoxFilter";
        private const string LayoutVersionKey = "LayoutVersion";
        private const string ItemsCountKey = "ItemsCount";
        private const string ItemElementKey = "Item";
        private const string ItemValueKey = "Value";
        public int LayoutVersion { get; internal set; }
        public List<string> Items { get; internal set; }

        public void Reset()
        {
            // Version 1 is the only value this class assigns; Read then replaces it with whatever
            // the stream holds.
            LayoutVersion = 1;
            Items = new List<string>();
        }

        public void Write(IProtocolWriter writer)
        {
            using (writer.WriteBeginStruct(CheckedListBoxFilterKey))
            {
                writer.WriteValueType(LayoutVersionKey, LayoutVersion);
                // The count is written before the items so Read knows how many Item structs
                // follow; for Items ["A","B"] this writes ItemsCount 2, then two Item structs with
                // Value A and B.
                writer.WriteValueType(ItemsCountKey, Items.Count);

                if (Items.Count > 0)
                {
                    foreach (var item in Items)
                    {
                        using (writer.WriteBeginStruct(ItemElementKey))
                        {
                            writer.WriteStringField(ItemValueKey, item);
                        }
                    }
                }
            }
        }

        public void Read(IProtocolReader reader)
        {
            Reset();

            using (reader.ReadBeginStructOrThrow(CheckedListBoxFilterKey))
            {
                LayoutVersion = reader.ReadValueOrThrow<int>(LayoutVersionKey);
                
                int itemsCount = reader.ReadValueOrThrow<int>(ItemsCountKey);
                // A count of zero or less reads no item structs at all.
                while (itemsCount-- > 0)
                {
                    using (reader.ReadBeginStructOrThrow(ItemElementKey))
                    {
                        var value = reader.ReadStringOrThrow(ItemValueKey);
                        Items.Add(value);
                    }
                }
            }
        }
    }
}
