/*
 * Supplies a self-contained tile filled with fixed data for previews. The constructor fills the
 * base class's properties from its arguments, the commands do nothing, and the abstract members
 * return constants or null, so no services are needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    public class DesignAppIconViewModel : AppIconViewModelBase
    {
        public DesignAppIconViewModel(
            string name,
            bool isSelected = false,
            string description = "",
            bool isInMyApps = false,
            AppCategory category = null,
            IEnumerable<IWindowMenuEntry> appsViews = null)
        {
            Description = description;
            DisplayName = name;
            IsSelected = isSelected;
            // Icon is a get-only override, so the constructor is the only place it can be set.
            Icon = PresentableAppImageViewModel.BuildWithoutBadge(AppImageViewModel.Default);
            SearchText = DisplayName;
            IsInMyApps = isInMyApps;
            AddToMyAppsCommand = new ActionCommand(() => { });
            RemoveFromMyAppsCommand = new ActionCommand(() => { });
            // A null argument becomes an empty array, so the count badge reads "No views" and the
            // availability badge is null.
            AppViews = appsViews?.ToArray() ?? new IWindowMenuEntry[0];
            Category = category;
        }

        public override string AppVersion => "v1.2.3";

        public override bool IsLocationChangeable => true;

        public override IPresentableAppImageViewModel Icon { get; }

        /// <summary>
        /// This creates a new bitmap from a fixed address on every read, with nothing cached.
        /// </summary>
        public override System.Windows.Media.ImageSource Screenshot => new BitmapImage(new Uri("https://appmarket.example/screenshot/584"));

        public override IToolbarApp App => null;

        public override bool CanLaunch => true;

        public override bool SuppressAutoLaunch => false;

        /// <summary>
        /// Nothing is held that needs releasing.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
