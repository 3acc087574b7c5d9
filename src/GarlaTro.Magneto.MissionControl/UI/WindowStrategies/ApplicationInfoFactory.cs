using BrariVan.Common;
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    /// <summary>
    /// Represents the application information factory.
    /// </summary>
    internal sealed class ApplicationInfoFactory : IApplicationInfoFactory
    {
        private readonly IDesktopShellServiceProvider _toolbar;
        private readonly byte[] _defaultBrandIcon;
        private readonly TaskScheduler _scheduler;
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInfoFactory"/> class with the specified toolbar, default brand icon, and task scheduler.
        /// </summary>
        /// <param name="toolbar">The toolbar service provider.</param>
        /// <param name="defaultBrandIcon">The icon used when an application provides none.</param>
        /// <param name="scheduler">The task scheduler.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the <paramref name="toolbar"/> or <paramref name="scheduler"/> is null.</exception>
        public ApplicationInfoFactory(IDesktopShellServiceProvider toolbar, byte[] defaultBrandIcon, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(toolbar, nameof(toolbar));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));

            _toolbar = toolbar;
            // Not null-checked. A null default icon is kept as given, so an application without an
            // icon may still end up with no icon data.
            _defaultBrandIcon = defaultBrandIcon;
            _scheduler = scheduler;
        }
        /// <summary>
        /// Gets the application information asynchronously.
        /// </summary>
        /// <param name="descriptor">The application entry point instance descriptor.</param>
        /// <returns>A task representing the asynchronous operation, containing the entry point details.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the <paramref name="descriptor"/> is null.</exception>
        public Task<DesktopShellEntryPointDetailsDto> GetApplicationInfoAsync(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            // The continuation runs on the supplied scheduler so that callers receive the
            // decorated result there. Reading task.Result rethrows a fault or cancellation from
            // the toolbar call as an AggregateException, which faults the returned task.
            return _toolbar.GetEntryPointDetails(descriptor).ContinueWith(task => DecorateWithDefaultBrandIcon(task.Result), _scheduler);
        }
        
        private DesktopShellEntryPointDetailsDto DecorateWithDefaultBrandIcon(DesktopShellEntryPointDetailsDto info)
        {
            // Null and zero-length icon data are both treated as missing. A non-empty icon is
            // returned untouched, as the same instance.
            if ((info.IconData != null) && (info.IconData.Length > 0))
            {
                return info;
            }

            // Builds a new DTO rather than changing the one received. Every field except the icon
            // is copied across unchanged.
            return new DesktopShellEntryPointDetailsDto(
                info.Name,
                info.DisplayName,
                info.Description,
                info.Version,
                _defaultBrandIcon,
                info.StartMaximized,
                info.SkipSplashScreen);
        }
    }
}
