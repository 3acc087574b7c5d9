/*
 * Holds a pair of bitmaps for binding, a main Image and an Image24 variant, and offers two preset
 * pairs loaded from packed application resources. Both setters freeze the incoming bitmap before
 * storing it, and they raise a change notification only when the value differs from the stored
 * one.
 */
using System;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen
{
    public class AppImageViewModel : NotifyPropertyChanged
    {
        private BitmapImage _image;
        private BitmapImage _image24;

        /// <summary>
        /// Used only by the static presets' object initializers, which bypass the public
        /// constructor's null checks.
        /// </summary>
        private AppImageViewModel()
        {
        }

        public AppImageViewModel(BitmapImage image, BitmapImage image24)
        {
            Argument.RequireNotNull(image, nameof(image));
            Argument.RequireNotNull(image24, nameof(image24));

            Image = image;
            Image24 = image24;
        }

        /// <summary>
        /// Each read builds a new instance with new bitmaps; Default differs from this preset only
        /// in its main image.
        /// </summary>
        public static AppImageViewModel DefaultGray => new AppImageViewModel
        {
            Image = new BitmapImage(new Uri("pack://application:,,,/BrariVan;component/Resources/toolbar-icon-grey.png")),
            Image24 = new BitmapImage(new Uri("pack://application:,,,/BrariVan;component/Resources/Application_NoIcon24.png")),
        };

        public static AppImageViewModel Default => new AppImageViewModel
        {
            Image = new BitmapImage(new Uri("pack://application:,,,/BrariVan;component/Resources/Application_NoIcon.png")),
            Image24 = new BitmapImage(new Uri("pack://application:,,,/BrariVan;component/Resources/Application_NoIcon24.png")),
        };

        public BitmapImage Image
        {
            get => _image;
            set
            {
                // An equal value returns early, so no freeze and no notification happen.
                if (Equals(value, _image))
                {
                    return;
                }

                // Freezing makes the bitmap read-only so it can be shared across threads; null is
                // stored without freezing.
                value?.Freeze();

                _image = value;
                OnPropertyChanged();
            }
        }

        public BitmapImage Image24
        {
            get => _image24;
            set
            {
                if (Equals(value, _image24))
                {
                    return;
                }

                value?.Freeze();

                _image24 = value;
                OnPropertyChanged();
            }
        }
    }
}
