/*
 * Holds the saved state of a whole grid: a version, the horizontal scroll offset and one layout
 * per column. It is written as a GridBox struct that contains a GridBoxColumns struct. That inner
 * struct starts with the column count, followed by one column struct per layout. Read uses the
 * count to know how many column structs to read, and each column reads its own nested filter data.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization.GridBox {
    internal class GridBoxLayout : ISerializableLayout {
        public GridBoxLayout() {
            Reset();
        }

        public int LayoutVersion {
            get;
            internal set;
        }

        public double HorizontalOffset {
            get;
            internal set;
        }
        
        public List<GridBoxColumnLayout> ColumnLayouts {
            get;
            internal set;
        }
        
        /// <summary>
        /// Reset assigns a new list rather than clearing the old one, so a list reference taken
        /// earlier keeps its contents.
        /// </summary>
        public void Reset() {
            LayoutVersion = 1;
            HorizontalOffset = 0.0;
            ColumnLayouts = new List<GridBoxColumnLayout>();
        }

        public void Write(IProtocolWriter writer) {
            using (writer.WriteBeginStruct(GridBoxKey)) {
                writer.WriteValueType(LayoutVersionKey, LayoutVersion);
                writer.WriteValueType(HorizontalOffsetKey, HorizontalOffset);
                using (writer.WriteBeginStruct(GridBoxColumnsKey)) {
                    // The count comes before the column structs and must equal the number written,
                    // because Read reads exactly that many.
                    writer.WriteValueType(GridBoxColumnsCountKey, ColumnLayouts.Count);
                    ColumnLayouts.ForEach(cl => cl.Write(writer));
                }
            }
        }

        public void Read(IProtocolReader reader) {
            Reset();

            using (reader.ReadBeginStructOrThrow(GridBoxKey)) {
                LayoutVersion = reader.ReadValueOrThrow<int>(LayoutVersionKey);
                HorizontalOffset = reader.ReadValueOrThrow<double>(HorizontalOffsetKey);
                using (reader.ReadBeginStructOrThrow(GridBoxColumnsKey)) {
                    var columnLayoutsCount = reader.ReadValueOrThrow<int>(GridBoxColumnsCountKey);
                    // The post-decrement runs the body once per column. A count of 3 reads three
                    // columns, and a count of zero or less reads none.
                    while (columnLayoutsCount-- > 0) {
                        var columnLayout = new GridBoxColumnLayout();
                        columnLayout.Read(reader);
                        ColumnLayouts.Add(columnLayout);
                    }
                }
            }
        }

        private const string GridBoxKey = "GridBox";
        private const string LayoutVersionKey = "LayoutVersion";
        private const string GridBoxColumnsKey = "GridBoxColumns";
        private const string GridBoxColumnsCountKey = "GridBoxColumnsCount";
        private const string HorizontalOffsetKey = "HorizontalOffset";
    }
}
