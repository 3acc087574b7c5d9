using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    /// <summary>
    /// Loads each what's-new image once and hands out the same task to later askers.
    /// </summary>
    internal interface IWhatsNewImageCache
    {
        Task<BitmapImage> GetImageTask(Guid id);
    }
}
