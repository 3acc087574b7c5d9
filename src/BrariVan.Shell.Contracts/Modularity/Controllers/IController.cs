namespace BrariVan.Shell.Contracts.Modularity.Controllers
{
    using BrariVan.Common;
    using System;

    /// <summary>
    /// This interface defines the Controller that acts as a Model in the MVC Pattern
    /// applied to the visual components.
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Raised once the controller has been destroyed; IsDestroyed then reports true.
        /// </summary>
        event EventHandler Destroyed;
        /// <summary>
        /// Raised when the component moves to another region, carrying the old and new region keys.
        /// </summary>
        event EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged;
        bool IsDestroyed { get; }

        /// <summary>
        /// Identifies the component this controller belongs to, as distinct from the region it
        /// currently sits in.
        /// </summary>
        UiKey ComponentKey { get; }

        UiKey RegionKey { get; }
    }
}
