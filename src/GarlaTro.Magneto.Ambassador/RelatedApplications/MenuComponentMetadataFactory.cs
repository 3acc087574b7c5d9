/*
 * Builds the shell metadata for the pieces of a related-applications menu: separator group
 * regions, drop-down submenu regions, and command items that report a launch to the ambassador
 * observer. Group and submenu regions get a fresh UiKey on each call, so the caller can use it as
 * the parent region for nested items. An icon is attached only when PNG bytes are supplied, and
 * the visual utilities convert those bytes to an image.
 */
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.UI.Contracts.Constants;

namespace GarlaTro.Magneto.Ambassador.RelatedApplications
{
    internal sealed class MenuComponentMetadataFactory : IMenuComponentMetadataFactory
    {
        private readonly IAmbassadorObserver _ambassadorObserver;
        private readonly IVisualUtilities _visualUtilities;

        public MenuComponentMetadataFactory(IAmbassadorObserver ambassadorObserver, IVisualUtilities visualUtilities)
        {
            Guard.ArgumentIsNotNull(ambassadorObserver, nameof(ambassadorObserver));
            Guard.ArgumentIsNotNull(visualUtilities, nameof(visualUtilities));

            _ambassadorObserver = ambassadorObserver;
            _visualUtilities = visualUtilities;
        }

        /// <summary>
        /// A null or empty title leaves the separator region untitled, which is how the ungrouped
        /// root region built by the menu component factory is created.
        /// </summary>
        public ComponentMetadata CreateSeparatedGroupRegion(UiKey parentRegionKey, string title = null)
        {
            RegionBuilder regionBuilder = new RegionBuilder()
                .WithStyle(GarlaTro.UI.Contracts.Constants.RegionStyle.Separator)
                .WithComponentKey(UiKey.Create())
                .WithRegion(parentRegionKey);

            if (!string.IsNullOrEmpty(title))
            {
                regionBuilder.WithTitle(title);
            }

            return regionBuilder.Build();
        }

        public ComponentMetadata CreateDropDownSubMenu(UiKey parentRegionKey, string displayName, byte[] icon)
        {
            RegionBuilder regionBuilder = new RegionBuilder()
                .WithRegion(parentRegionKey)
                .WithComponentKey(UiKey.Create())
                .WithStyle(RegionStyle.Menu)
                .WithTitle(displayName);

            // Null or zero-length icon bytes skip the icon entirely, so no image conversion is
            // attempted on empty input.
            if (icon != null && icon.Length > 0)
            {
                regionBuilder.WithIcon(new ValuePrerequisite<ImageSource>(_visualUtilities.GetImageFromPngBytes(icon)));
            }

            return regionBuilder.Build();
        }

        public ComponentMetadata CreateCommandMenuItem(UiKey parentRegionKey, string appKey, string displayName, byte[] icon)
        {
            CommandBuilder commandBuilder = new CommandBuilder()
                .WithRegion(parentRegionKey)
                .WithTitle(displayName);

            // The handler is supplied as a factory lambda; the command it produces passes the
            // captured appKey to the observer's launch callback when it runs.
            commandBuilder.WithHandler(() => new DelegateCommand(() =>
                                                                     _ambassadorObserver.OnRelatedApplicationLaunch(appKey)));

            if (icon != null && icon.Length > 0)
            {
                commandBuilder.WithIcon(new ValuePrerequisite<ImageSource>(_visualUtilities.GetImageFromPngBytes(icon)));
            }

            return commandBuilder.Build();
        }
    }
}
