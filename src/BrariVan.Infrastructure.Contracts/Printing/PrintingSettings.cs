using BrariVan.Common;

namespace BrariVan.Infrastructure.Contracts.Printing
{
    /// <summary>
    /// Represents the settings of printing.
    /// </summary>
    public sealed class PrintingSettings
    {
        /// <summary>
        /// Gets or sets the number of copies of the reports to be printed.
        /// </summary>
        public short Copies
        {
            // Starts at 1.
            get { return _copies; }
            set
            {
                // Zero and negative counts throw, so at least one copy is always requested.
                Guard.ArgumentSatisfies(value >= 1, nameof(value));
                _copies = value;
            }
        }
        /// <summary>
        /// Null leaves collation up to the printer.
        /// </summary>
        public bool? Collate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the report output is printed with two-sided printing enabled.
        /// </summary>
        public bool? IsTwoSided { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates the orientation of the printed document.
        /// </summary>
        public PrintingPageOrientation PageOrientation { get; set; }

        private short _copies = 1;
    }
}
