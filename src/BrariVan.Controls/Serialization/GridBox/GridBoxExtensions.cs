/*
 * Saves a GridBox's layout to an XML string and restores it from one. Each direction pairs
 * GridBoxMediator with a GridBoxLayout and the XML protocol writer or reader. Restoring rejects an
 * empty string, and the XML is fully read before the grid is touched, so a read failure leaves the
 * grid unchanged.
 */
using BrariVan.Common;
using BrariVan.Controls.GridBox;
using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization.GridBox {
    public static class GridBoxExtensions {
        public static string SerializeToXmlString(this BrariVan.Controls.GridBox.GridBox instance) {
            var mediator = new GridBoxMediator();
            var layout = new GridBoxLayout();

            mediator.GetLayout(instance, layout);
            return XmlProtocolWriter.WriteToString(layout);
        }

        public static void DeserializeFromXmlString(this BrariVan.Controls.GridBox.GridBox instance, string xml) {
            Guard.ArgumentIsNotEmpty(xml, "xml");

            var layout = new GridBoxLayout();
            XmlProtocolReader.ReadFromString(xml, layout);

            var mediator = new GridBoxMediator();
            mediator.SetLayout(layout, instance);
        }
    }
}
