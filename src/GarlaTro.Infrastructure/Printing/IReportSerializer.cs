/*
 * Turns paginated reports into bytes and back, and copies flow documents to the clipboard, each
 * call carrying a correlation id.
 */
using System;
using System.Windows.Documents;

namespace GarlaTro.Infrastructure.Printing
{
    internal delegate void PrintServiceFailed(Exception e);
    
    internal interface IReportSerializer
    {
        byte[] Serialize(Guid correlationId, IDocumentPaginatorSource report);

        IDeserializedFixedDocument Deserialize(Guid correlationId, byte[] reportData);

        void SerializeToClipboard(Guid correlationId, FlowDocument report);
    }
}
