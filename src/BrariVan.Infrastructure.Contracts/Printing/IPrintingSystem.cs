using System.Threading.Tasks;
using System.Windows.Documents;

namespace BrariVan.Infrastructure.Contracts.Printing
{
    /// <summary>
    /// Represents a service for printing.
    /// This is a low-level service that handles only for printing.
    /// </summary>
    public interface IPrintingSystem
    {
        /// <returns>Returns true in case the printing has successfuly completed.Otherwise false.</returns>
        Task<bool> PrintAsync(string documentTitle, FlowDocument document, PrintingSettings settings);
    }
}
