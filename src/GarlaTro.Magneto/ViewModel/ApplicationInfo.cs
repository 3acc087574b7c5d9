/*
 * Holds the application's name, version, icon and brand icon for display, all set once in the
 * constructor, and ToString renders the name and version as text.
 */
using System.Windows.Media;

using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.ViewModel
{
    internal sealed class ApplicationInfo : BaseViewModel, IApplicationInfo
    {
        private ImageSource _icon;

        private ImageSource _brand;

        public ApplicationInfo(string name, string version, ImageSource iconSource, ImageSource brandIconSource)
        {
            Name = name;
            Version = version;

            // Freezing makes each image read-only and usable from threads other than the one that
            // created it; both image sources must be non-null or these calls throw.
            iconSource.Freeze();
            Icon = iconSource;
            
            brandIconSource.Freeze();
            BrandIcon = brandIconSource;
        }

        public string Name { get; private set; }

        public string Version { get; private set; }

        public ImageSource Icon
        {
            get { return _icon; }
            private set { SetValue(ref _icon, value, "Icon"); }
        }

        public ImageSource BrandIcon
        {
            get { return _brand; }
            private set { SetValue(ref _brand, value, "BrandIcon"); }
        }
        public override string ToString()
        {
            return string.Format("Name: {0}, version: {1}", Name, Version);
        }
    }
}
