using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using System;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.Badges
{
    /// <summary>
    /// A controller for tab badges.
    /// </summary>
    public interface ITabBadgeController : IController
    {
        /// <summary>
        /// Gets or sets the badge.
        /// </summary>
        ITabBadge Badge { get; set; }

        /// <summary>
        /// Notifies when the badge is changed.
        /// </summary>
        event EventHandler<PropertyChangedEventArgs<ITabBadge>> BadgeChanged;
    }
}
