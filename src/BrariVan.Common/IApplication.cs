/*
 * Abstracts the running WPF application through its lifecycle flags, shutdown event, main and open
 * windows, and UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace BrariVan.Common
{
    public interface IApplication
    {
        event EventHandler<EventArgs> ShuttingDown;
        bool IsRunning { get; }

        Window MainWindow { get; set; }

        IEnumerable<Window> Windows { get; }

        Dispatcher Dispatcher { get; }

        bool IsShuttingDown { get; }
    }
}
