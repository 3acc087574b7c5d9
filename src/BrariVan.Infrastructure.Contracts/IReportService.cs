using System;
using System.Threading.Tasks;
using System.Windows.Documents;

namespace BrariVan.Infrastructure.Contracts
{
    /// <summary>
    /// Sends a report either to the clipboard or to the printer.
    /// </summary>
    public interface IReportService
    {
        /// <summary>
        /// The callback receives a bool for the outcome.
        /// </summary>
        void PublishReport(Action<bool> callback, string reportTitle, FlowDocument report, ReportPublisherType publisherType);

        Task PublishReportAsync(string reportTitle, FlowDocument report, ReportPublisherType publisherType);
    }

    public enum ReportPublisherType
    {
        Clipboard,
        Printer,
        Default
    }
}
