namespace BrariVan.Toolbar.Foundation
{
    public class LayoutSelectionResult
    {
        public LayoutSelectionResult(LayoutSelection selection)
        {
            this.Selection = selection;
        }

        /// <summary>
        /// LayoutId stays null when the single-argument constructor is used.
        /// </summary>
        public LayoutSelectionResult(LayoutSelection selection, string layoutId)
        {
            this.Selection = selection;
            this.LayoutId = layoutId;
        }

        /// <summary>
        ///     Gets or sets layout selection reason.
        /// </summary>
        public LayoutSelection Selection { get; set; }

        /// <summary>
        ///     Gets or sets layout ids string: e.g. 0,1,2.
        /// </summary>
        public string LayoutId { get; set; }
    }
}
