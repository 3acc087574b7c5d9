namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
    using BrariVan.Common;
    using System;
    using System.Windows;

    /// <summary>
    /// This interface provides safe accessors to WPF windows (methods of Window class)
    /// which are called by the UI thread.
    /// </summary>
    public interface ISafeWindowController
    {
        /// <summary>
        /// Reads values that were cached from the UI thread, so they can be read from other
        /// threads.
        /// </summary>
        string TitleSafe { get; }

        bool IsActiveSafe { get; }

        WindowState WindowStateSafe { get; }

        bool IsTopmostSafe { get; }


        event EventHandler<PropertyChangedEventArgs<string>> TitleSafeChanged;

        event EventHandler<PropertyChangedEventArgs<bool>> IsActiveSafeChanged;

        event EventHandler<PropertyChangedEventArgs<WindowState>> WindowStateSafeChanged;

        event EventHandler<PropertyChangedEventArgs<bool>> IsTopmostSafeChanged;
    }
}
