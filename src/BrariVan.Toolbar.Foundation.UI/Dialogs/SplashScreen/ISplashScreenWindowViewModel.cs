/*
 * Splash screen window contract. It hosts one swappable ISplashScreenContent, starts an
 * ISplashScreenWorkflow, and offers close, hide and unhide commands.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    /// <summary>
    /// It also implements IDisposable, so its owner is responsible for disposing it.
    /// </summary>
    public interface
        ISplashScreenWindowViewModel : IWindowContextViewModel, IClosePopup, INotifyPropertyChanged, IHidePopup, IDisposable, IBringToFront
    {
        /// <summary>
        /// Annotated CanBeNull, so readers must handle the case where there is no current content.
        /// </summary>
        [CanBeNull]
        ISplashScreenContent CurrentContent { get; set; }

        ISplashScreenWorkflow StartSplashScreenWorkflow();

        string EnvironmentInfo { get; }

        ICommand CloseCommand { get; }

        ICommand HideCommand { get; }

        ICommand UnhideCommand { get; }

        string Footer { get; set; }
    }
}
