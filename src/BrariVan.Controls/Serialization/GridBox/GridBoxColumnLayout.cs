/*
 * Holds one column's saved state: id, visibility, display position, sort direction, width and
 * optional filter state. It writes and reads that state as a named struct through the protocol
 * writer and reader. When a filter alias is present, the filter's own layout is nested inside the
 * column struct, and its concrete type is chosen from the alias through FilterDescriptor.
 * GridBoxColumnMediator fills this object from a live column and applies it back.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BrariVan.Common;
using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization.GridBox {
    internal class GridBoxColumnLayout : ISerializableLayout {
        public GridBoxColumnLayout() {
            Reset();
        }

        /// <summary>
        /// Reset sets this to 1. Read stores the saved value, and nothing here checks it.
        /// </summary>
        public int LayoutVersion {
            get;
            internal set;
        }

        public string ColumnId {
            get;
            internal set;
        }

        public string FilterAlias {
            get;
            internal set;
        }

        /// <summary>
        /// Written and read only when FilterAlias is non-empty. Reset does not touch it.
        /// </summary>
        public ISerializableLayout FilterLayout {
            get;
            internal set;
        }

        public bool IsColumnHidden {
            get;
            internal set;
        }

        /// <summary>
        /// Reset sets this to -1. GridBoxMediator sorts layouts by this value and then assigns
        /// fresh consecutive indexes, so entries with -1 sort first.
        /// </summary>
        public int DisplayIndex {
            get;
            internal set;
        }

        public ListSortDirection? SortDirection {
            get;
            internal set;
        }

        public DataGridLength ColumnWidth {
            get;
            internal set;
        }

        /// <summary>
        /// The default width is an Auto length with value 1.
        /// </summary>
        public void Reset() {
            LayoutVersion = 1;
            ColumnId = string.Empty;
            FilterAlias = string.Empty;
            IsColumnHidden = false;
            DisplayIndex = -1;
            SortDirection = null;
            ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Auto);
        }


        public void Write(IProtocolWriter writer) {
            using (writer.WriteBeginStruct(GridBoxColumnKey)) {
                writer.WriteValueType(LayoutVersionKey, LayoutVersion);

                writer.WriteStringField(ColumnIdKey, ColumnId);
                writer.WriteValueType(IsColumnHiddenKey, IsColumnHidden);
                writer.WriteValueType(DisplayIndexKey, DisplayIndex);
                writer.WriteEnumValue(SortDirectionKey, SortDirection);
                // The unit type is wrapped as nullable to match how the nullable SortDirection is
                // passed to the same method.
                var unitType = new DataGridLengthUnitType?(ColumnWidth.UnitType);
                writer.WriteEnumValue(ColumnWidthUnitTypeKey, unitType);
                writer.WriteValueType(ColumnWidthValueKey, ColumnWidth.Value);
                writer.WriteStringField(FilterAliasKey, FilterAlias);

                // The nested filter struct follows the alias only for a non-empty alias. Read
                // applies the same test, so both sides agree on whether that struct is present.
                if (!string.IsNullOrEmpty(FilterAlias)) {
                    FilterLayout.Write(writer);
                }
            }
        }

        public void Read(IProtocolReader reader) {
            Reset();

            using (reader.ReadBeginStructOrThrow(GridBoxColumnKey)) {
                LayoutVersion = reader.ReadValueOrThrow<int>(LayoutVersionKey);

                ColumnId = reader.ReadStringOrThrow(ColumnIdKey);
                IsColumnHidden = reader.ReadValueOrThrow<bool>(IsColumnHiddenKey);
                DisplayIndex = reader.ReadValueOrThrow<int>(DisplayIndexKey);

                // Enum fields are read back as strings and converted to nullable enums.
                var sortDirectionString = reader.ReadStringOrThrow(SortDirectionKey);
                SortDirection = sortDirectionString.ConvertToNullableEnum<ListSortDirection>();

                var columnWidthValue = reader.ReadValueOrThrow<double>(ColumnWidthValueKey);
                var columnWidthUnitType = reader.ReadStringOrThrow(ColumnWidthUnitTypeKey).ConvertToNullableEnum<DataGridLengthUnitType>();
                // With no usable unit type, the one-argument DataGridLength constructor gives a
                // pixel width. For example, a value of 120 becomes 120 pixels.
                if (!columnWidthUnitType.HasValue) {
                    ColumnWidth = new DataGridLength(columnWidthValue);
                } else {
                    ColumnWidth = new DataGridLength(columnWidthValue, columnWidthUnitType.Value);
                }
                
                FilterAlias = reader.ReadStringOrThrow(FilterAliasKey);

                // The alias picks the concrete layout type, so the nested struct is read by the
                // matching class. An alias that is not in the table throws
                // LayoutSerializationException.
                if (!string.IsNullOrEmpty(FilterAlias)) {
                    var filterDescriptor = FilterDescriptor.SelectFilterDescriptor(FilterAlias);
                    FilterLayout = filterDescriptor.CreateLayout();
                    FilterLayout.Read(reader);
                }
            }
        }


        /// <summary>
        /// These keys name the fields in the saved data.
        /// </summary>
        private const string GridBoxColumnKey = "GridBoxColumn";
        private const string LayoutVersionKey = "LayoutVersion";
        private const string ColumnIdKey = "ColumnId";
        private const string IsColumnHiddenKey = "IsColumnHidden";
        private const string DisplayIndexKey = "DisplayIndex";
        private const string SortDirectionKey = "SortDirection";
        private const string ColumnWidthUnitTypeKey = "ColumnWidthUnitType";
        private const string ColumnWidthValueKey = "ColumnWidthValue";
        private const string FilterAliasKey = "FilterAlias";
    }
}
