using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.WhatsNew
{
    /// <summary>
    /// This interface provides basic actions for managing whats new information in magneto.
    /// </summary>
    public interface IWhatsNewController
    {
        /// <summary>
        /// Gets actual list of Whats new articles
        /// </summary>
        /// <param name="areaIds"> containes a list of area identifiers which have corresponding applications.
        /// Those applications' whats new will be displayed. </param>
        /// <returns> list of articles. </returns>
        Task<IEnumerable<WhatsNewDto>> GetWhatsNew(UiKey[] areaIds);

        /// <summary>
        /// Marks the specific articles as read.
        /// </summary>
        Task<bool> MarkAsRead(Guid[] ids);

        /// <summary>
        /// Opens Article by its ArticleKey.
        /// </summary>
        Task OpenArticle(string articleKey);

        /// <summary>
        /// Initialize controller
        /// </summary>
        void Init();

        /// <summary>
        /// Retrieves an image by article id.
        /// </summary>
        Task<string> LoadImage(Guid id);
    }
}
