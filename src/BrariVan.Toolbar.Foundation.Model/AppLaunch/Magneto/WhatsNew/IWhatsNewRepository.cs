using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.WhatsNew;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.WhatsNew
{
    /// <summary>
    /// Gets whats new articles from Whats New database
    /// </summary>
    internal interface IWhatsNewRepository
    {
        /// <summary>
        /// Gets actual list of Whats new articles
        /// </summary>
        /// <param name="appKeys"> containes a list of application identifiers for which  whats new is readed.
        /// Those AppKeys's whats new will be displayed. appKeys can be zero lenght.</param>
        /// <returns> list of articles. </returns>
        Task<IWhatsNewEntry[]> GetWhatsNew(string[] appKeys);

        /// <summary>
        /// Prerequest data from data source and cache them.
        /// </summary>
        /// <param name="appKeys">containes a list of application identifiers for which  whats new is readed.</param>
        void PrerequestData(string[] appKeys);

        /// <summary>
        /// Marks articles as read if appropiate setting is turn on.
        /// </summary>
        /// <param name="ids">Articles ids. </param>
        /// <returns> true if articles sucecssfully updated, false elsewhere.</returns>
        Task<bool> MarkAsRead(Guid[] ids);

        /// <summary>
        ///  Resets the data cached in memory.
        /// </summary>
        void ResetCache();

        /// <summary>
        /// Retrieves a image base64 for the specific article
        /// </summary>
        /// <param name="id">Article id</param>
        /// <returns>Base64 encoded image</returns>
        Task<string> GetImageBase64(Guid id);
    }

}
