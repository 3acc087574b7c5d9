/*
 * Caches one image-loading task per What's New item id and runs loads one at a time, in request
 * order. Each new load is chained after the last queued task. It calls the provider's LoadImage on
 * the given scheduler, then parses the returned string into a frozen bitmap.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Logging;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    internal class WhatsNewImageCache : IWhatsNewImageCache
    {
        private readonly TaskScheduler _taskScheduler;
        private readonly IWhatsNewProvider _whatsNewProvider;
        private readonly object _lock = new object();
        private static readonly ILog Logger = LogManager.GetLogger<WhatsNewImageCache>();

        private readonly Dictionary<Guid,Task<BitmapImage>> _images = new Dictionary<Guid, Task<BitmapImage>>();
        private Task _taskQueue = ThreadingExtensions.TrueTask;

        public WhatsNewImageCache(TaskScheduler taskScheduler, IWhatsNewProvider whatsNewProvider)
        {
            _taskScheduler = taskScheduler;
            _whatsNewProvider = whatsNewProvider;
        }


        /// <summary>
        /// Returns the cached image task for the item, or queues the image loading
        /// behind the previously requested images and caches the resulting task.
        /// </summary>
        public Task<BitmapImage> GetImageTask(Guid id)
        {
            // The lock makes lookup, insert and queue update one step, so two callers asking for
            // one id share a single task and no load is chained twice.
            lock (_lock)
            {
                if (_images.ContainsKey(id))
                    return _images[id];

                // ContinueWith without options runs whether the previous load succeeded or failed,
                // so one failure does not stall later loads; Unwrap yields the inner Task<string>.
                var t = _taskQueue.ContinueWith(_ =>
                {
                    Logger.InfoFormat("Loading image for what's new item '{0}'", id);
                    return _whatsNewProvider.LoadImage(id);
                }, _taskScheduler).Unwrap().ContinueWith(imageTask =>
                {
                    var image = Base64URLImageParser.ConvertStringToImage(imageTask.Result);
                    // A frozen bitmap can be read from threads other than the one that built it; a
                    // null parse result is passed on unchanged.
                    image?.Freeze();
                    Logger.InfoFormat("Loaded {0} image for what's new item '{1}'", image == null ? "empty" : "not empty", id);
                    return image;
                });

                _images[id] = t;
                _taskQueue = t;
                return t;
            }
        }
    }
}
