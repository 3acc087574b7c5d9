/*
 * Keeps a grid's layout as an XML string. A layout set before any grid is attached is buffered and
 * applied when SetOwnerGrid is called. Once a grid is attached, GetLayout serializes the grid
 * itself and SetLayout deserializes into it, so the buffer is no longer used.
 */
using System;
using BrariVan.Common;
using BrariVan.Controls.GridBox;
using BrariVan.Controls.Resources;

namespace BrariVan.Controls.Serialization.GridBox {
    public sealed class GridBoxLayoutStorage : IGridBoxLayoutStorage {
        private BrariVan.Controls.GridBox.GridBox _ownerGridBox;
        private string _initialLayout;

        public BrariVan.Controls.GridBox.GridBox Owner => _ownerGridBox;

        public string GetLayout() {
            if (_ownerGridBox != null) {
                return _ownerGridBox.SerializeToXmlString();
            }

            Logger.Info(Messages.GridLayoutEvaluatedFromPresetValueLogMessage);
            // Before a grid is attached, this returns the buffered layout, or an empty string when
            // none was set.
            return _initialLayout ?? string.Empty;
        }

        public void SetLayout(string layout) {
            Guard.ArgumentIsNotNull(layout, "layout");

            // Store the initial layout to be restored when the grid will be ready
            if (_ownerGridBox == null) {
                _initialLayout = layout;
                return;
            }

            // An empty string is ignored on an attached grid, since DeserializeFromXmlString
            // rejects empty input.
            if (!string.IsNullOrEmpty(layout)) {
                _ownerGridBox.DeserializeFromXmlString(layout);
            }
        }

        public void SetOwnerGrid(BrariVan.Controls.GridBox.GridBox owner) {
            Guard.ArgumentIsNotNull(owner, "owner");

            _ownerGridBox = owner;

            // The buffered layout is applied once and then cleared, so calling SetOwnerGrid again
            // does not reapply it.
            if (!String.IsNullOrEmpty(_initialLayout)) {
                SetLayout(_initialLayout);
                _initialLayout = String.Empty;
            }
        }

        private static readonly global::Common.Logging.ILog Logger = global::Common.Logging.LogManager.GetLogger("BrariVan.Controls");
    }
}
