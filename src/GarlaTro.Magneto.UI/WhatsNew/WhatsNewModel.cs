/*
 * Wraps one What's New item for binding and loads its image on demand. The first LoadImage call
 * takes the shared task from the image cache. Once that task finishes, a continuation sets
 * ImageLoaded and Image on the UI scheduler, so change notifications are raised there.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    internal class WhatsNewModel : NotificationModel
    {
        private readonly IWhatsNewImageCache _imageCache;
        private readonly TaskFactory _uiTaskFactory;
        private bool _imageLoaded;
        private BitmapImage _image;
        private Task _imageTask;
        private readonly object _imageTaskLock = new object();

        public WhatsNewModel(IWhatsNewImageCache imageCache, TaskFactory uiTaskFactory, WhatsNewDto dto)
        {
            _imageCache = imageCache;
            _uiTaskFactory = uiTaskFactory;
            Dto = dto;
        }

        public WhatsNewDto Dto { get; private set; }

        public bool ImageLoaded
        {
            get { return _imageLoaded; }
            private set { UpdateProperty(() => ImageLoaded, ref _imageLoaded, value); }
        }

        public BitmapImage Image
        {
            get { return _image; }
            private set { UpdateProperty(() => Image, ref _image, value); }
        }

        public void LoadImage()
        {
            lock (_imageTaskLock)
            {
                // Only the first call attaches a continuation; later calls find _imageTask set and
                // do nothing.
                if (_imageTask == null)
                {
                    _imageTask = _imageCache.GetImageTask(Dto.Id)
                        .ContinueWith(t =>
                        {
                            // ImageLoaded becomes true even when the cache yields a null image, so
                            // true with a null Image means the load finished empty.
                            ImageLoaded = true;
                            Image = t.Result;
                        }, _uiTaskFactory.Scheduler);
                }
            }
        }
    }
}
