using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    /// <summary>
    /// A running application whose closing the toolbar learns of from its process rather than
    /// causes itself.
    /// </summary>
    public interface IIndirectlyClosableApp
    {
        /// <summary>
        /// Tells the app why it is about to close, so its closing is reported with that reason.
        /// </summary>
        void SetClosingReason(AppClosingReason closingReason);
    }
}
