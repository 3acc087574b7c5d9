/*
 * Sends a paginated WPF document to a printer under a given description.
 */
using System.Windows.Documents;

namespace GarlaTro.Infrastructure.Printing
{
    internal interface IPrinterService
    {
        void PrintDocument(DocumentPaginator documentPaginator, string description);
    }
}
